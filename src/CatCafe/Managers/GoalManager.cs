/*
 * The player's daily goals: a set picked from the game data, replaced once the day it was picked
 * has passed.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class GoalManager
    {
        private readonly System.Random _random = new System.Random();

        private WorldManager _worldManager;
        private DataManager _dataManager;
        private TimeManager _timeManager;

        [Inject]
        private void Initialize(WorldManager worldManager, DataManager dataManager, TimeManager timeManager)
        {
            _worldManager = worldManager;
            _dataManager = dataManager;
            _timeManager = timeManager;
        }

        /// <summary>
        /// Gives a world without goals its first set.
        /// </summary>
        public void Setup()
        {
            if (_worldManager.WorldInstance.Goals.Count == 0)
            {
                GetNewGoals(true);
            }
        }

        /// <summary>
        /// True when goals are set and were set before today.
        /// </summary>
        public bool CheckGoalsDailyReset()
        {
            return _worldManager.WorldInstance.Goals.Count > 0 && _worldManager.WorldInstance.GoalsDate.Date < _timeManager.GetTime().Date;
        }

        public void GetNewGoals(bool firstGoals)
        {
            int count = _dataManager.MiscConfigData.DailyGoalCount;
            _worldManager.WorldInstance.Goals = _dataManager.GoalsDB.Items.OrderBy(g => _random.Next()).Take(count).Select(g => g.ID).ToList();
            _worldManager.WorldInstance.GoalsDate = _timeManager.GetTime();
            Debug.Log((firstGoals ? "First goals: " : "New goals: ") + string.Join(", ", _worldManager.WorldInstance.Goals));
        }
    }
}
