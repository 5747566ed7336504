using UnityEngine;

namespace Handelabra
{
    /// <summary>
    /// Android's hardware buttons, which Unity reports as keys.
    /// </summary>
    public static class AndroidHelper
    {
        public static bool IsBackButtonPressed()
        {
            // Unity reports the Android back button as Escape. On other platforms this always
            // returns false.
            return Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape);
        }

        public static bool IsMenuButtonPressed()
        {
            return Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Menu);
        }
    }
}
