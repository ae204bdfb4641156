/*
 * Sound. There is no audio device here: setup marks the sources ready and each effect played is
 * logged and kept.
 */
using System.Collections.Generic;
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Managers
{
    public class AudioManager
    {
        public bool IsSetup { get; private set; }
        public List<AudioEvent> PlayedSFX { get; } = new List<AudioEvent>();

        public void Setup()
        {
            IsSetup = true;
        }

        public void PlaySFX(AudioEvent audioEvent)
        {
            PlayedSFX.Add(audioEvent);
            Debug.Log("SFX: " + audioEvent);
        }
    }
}
