/*
 * Switches background music through the shared audio controller. It can cross into a new track at
 * the same playback time or fade the old one out first, and can queue a follow-up track. It also
 * offers a coroutine that briefly lowers the music volume.
 */
using System.Collections;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class MusicHelper : AudioHelper
    {
        public static bool EnsureMusicIsPlaying(string musicID, bool switchAtSameTimeIndex = false, string playAfter = null)
        {
            CreateAudioControllerIfNecessary();
            const float musicFadeOutTime = 2.0f;
            const float musicDelayAfterFadeOut = 0f;
            const float musicVolume = 1.0f;

            var success = true;

            var currentAudio = AudioController.GetCurrentMusic();
            var doStartMusic = true;
            var startMusicDelay = 0.0f;
            var startMusicTime = 0.0f;
            if(currentAudio != null)
            {
                // Asking for the track that is already playing leaves it running. A follow-up
                // track can still be queued below.
                if(currentAudio.audioID == musicID)
                {
                    doStartMusic = false;
                }
                else
                {
                    if(switchAtSameTimeIndex)
                    {
                        // Starts the new track at the old one's current time and skips the fade,
                        // so matched tracks stay in step.
                        startMusicTime = currentAudio.audioTime;
                    }
                    else
                    {
                        AudioController.StopCategory("Music", musicFadeOutTime);
                        // The new track waits for the fade to finish: 2.0 + 0 gives a 2-second
                        // delay.
                        startMusicDelay = musicFadeOutTime + musicDelayAfterFadeOut;
                    }
                }
            }

            if(doStartMusic)
            {
                currentAudio = AudioController.PlayMusic(musicID, musicVolume, startMusicDelay, startMusicTime);
                if(currentAudio == null)
                {
                    Debug.LogWarning("Couldn't play music: " + musicID);
                    success = false;
                }
            }

            // This also runs when the requested track was already playing, so the follow-up is
            // queued after whatever track is current.
            if(currentAudio != null && playAfter != null)
            {
                double loopDelay = 0.19;
                AudioController.PlayAfter(playAfter, currentAudio, loopDelay, 1.0f);
            }

            return success;
        }

        /// <summary>
        /// Must be run as a coroutine. It halves the music category volume (0.8 becomes 0.4) for
        /// duckTime seconds, then puts back the value read at the start, overwriting any change
        /// made in between.
        /// </summary>
        public static IEnumerator DuckMusic(float duckTime)
        {
            const float volumeChangeFactor = 0.5f;
            var volume = AudioController.GetCategoryVolume("Music");
            var newVolume = volumeChangeFactor * volume;
            AudioController.SetCategoryVolume("Music", newVolume);
            yield return new WaitForSeconds(duckTime);
            AudioController.SetCategoryVolume("Music", volume);
        }
    }
}
