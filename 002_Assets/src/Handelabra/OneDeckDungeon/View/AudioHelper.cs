/*
 * Wraps the shared audio controller. It makes sure one exists before any audio call, and applies
 * the music and effects volumes saved in player prefs.
 */
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class AudioHelper
    {
        /// <summary>
        /// The first caller loads the controller prefab and keeps it across scene loads. It then
        /// applies the saved volumes, so later calls reuse that same instance.
        /// </summary>
        protected static void CreateAudioControllerIfNecessary()
        {
            if (!AudioController.DoesInstanceExist())
            {
                Debug.Log("Creating audio controller..");
                var obj = Resources.Load("AudioController");
                var instance = Object.Instantiate(obj);
                Object.DontDestroyOnLoad(instance);

                UpdateMusicVolumeFromPrefs();
                UpdateEffectsVolumeFromPrefs();
            }
        }

        /// <summary>
        /// Stored volumes default to 1.0 when no pref has been saved.
        /// </summary>
        public static void UpdateMusicVolumeFromPrefs()
        {
            UpdateVolumeFromPrefs("Music",
                "MusicVolume",
                1.0f);
        }

        public static void UpdateEffectsVolumeFromPrefs()
        {
            UpdateVolumeFromPrefs("Effects",
                "EffectsVolume",
                1.0f);
        }

        /// <summary>
        /// Each call first ensures the controller exists, so it can be used before any other audio
        /// code has run.
        /// </summary>
        protected static void UpdateVolumeFromPrefs(string category, string prefsKey, float defaultValue)
        {
            CreateAudioControllerIfNecessary();
            var volume = PlayerPrefsX.GetFloat(prefsKey, defaultValue);
            AudioController.SetCategoryVolume(category, volume);
        }

        public static void FadeOutMusicAndEffects()
        {
            CreateAudioControllerIfNecessary();
            float stopFadeOutTime = 2.0f;
            AudioController.StopAll(stopFadeOutTime);
        }
    }
}
