/*
 * Relays app pause and resume to subscribers and measures how long the app stayed paused.
 * GameManager calls both trigger methods from its lifecycle callback. The pause time is read from
 * the local clock after subscribers run, and resume computes PauseDuration before raising its
 * event, so resume subscribers can read it.
 */
using System;
using CatCafe.Injection;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class GamePauseManager
    {
        public delegate void OnGamePausedHandler();
        public delegate void OnGameResumedHandler();

        /// <summary>
        /// This event is triggered when the game is paused.
        /// </summary>
        public OnGamePausedHandler OnGamePaused;
        /// <summary>
        /// This event is triggered when the game is resumed.
        /// </summary>
        public OnGameResumedHandler OnGameResumed;

        /// <summary>
        /// Time between the latest resume and the pause before it. If resume runs with no earlier
        /// pause, _pauseStart is still DateTime.MinValue, so the duration spans from year 1.
        /// </summary>
        public TimeSpan PauseDuration { get; private set; }

        /// <summary>
        /// Time at which the game was paused. Set when pause triggered.
        /// NOTE: If the game is shutdown, this will be reset.
        /// </summary>
        private DateTime _pauseStart;

        private FacebookManager _facebookManager;

        private GlobalSettings _globalSettings;

        [Inject]
        private void Initialize(FacebookManager facebookManager, GlobalSettings globalSettings)
        {
            _facebookManager = facebookManager;
            _globalSettings = globalSettings;
        }

        /// <summary>
        /// Called when the game has been paused by the user.
        /// </summary>
        public void TriggerOnGamePaused()
        {
            Debug.Log("Game paused!");

            // Trigger the on game paused event.
            OnGamePaused?.Invoke();

            // Begin recording pause length
            _pauseStart = DateTime.Now;
        }

        /// <summary>
        /// Called when the game has been resumed by the user.
        /// </summary>
        public void TriggerOnGameResumed()
        {
            PauseDuration = DateTime.Now - _pauseStart;

            Debug.Log("Resumed! Game was paused for " + PauseDuration.ToString());

            if (!_globalSettings.SaveLocally)
            {
                // Activation is logged only for server-backed games.
                _facebookManager?.LogAppActivationEvent();
            }

            // Trigger the event.
            OnGameResumed?.Invoke();
        }

    }
}
