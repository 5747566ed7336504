/*
 * Plays and stops sound effects through the shared audio controller, with optional random skipping
 * and a guard against overlapping plays.
 */
using System;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class EffectsHelper : AudioHelper
    {
        public static AudioObject PlayEffect(string effectID, bool allowSimultaneous = true, float volume = 1.0f, float delay = 0.0f, float randomChance = 1.0f)
        {
            CreateAudioControllerIfNecessary();
            // Random.value lies between 0 and 1, so a randomChance of 1 or more always plays. A
            // value of 0.25 plays about a quarter of the time.
            var randomSuccess = UnityEngine.Random.value <= randomChance;
            if(randomSuccess)
            {
                // With allowSimultaneous false, an effect that is already playing is not started
                // again. The method then returns null, as it does for a failed random roll.
                if(allowSimultaneous || !AudioController.IsPlaying(effectID))
                {
                    var playedAudio = AudioController.Play(effectID, volume, delay);
                    return playedAudio;
                }
            }

            return null;
        }

        public static void StopEffect(string effectID, float fadeOutLength = 0.0f)
        {
            CreateAudioControllerIfNecessary();
            AudioController.Stop(effectID, fadeOutLength);
        }
    }
}
