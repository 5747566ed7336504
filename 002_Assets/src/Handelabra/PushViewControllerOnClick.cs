/*
 * Makes a button push the scene named in LevelName, replacing the loaded scenes and recording it
 * on the navigation stack. An empty name only logs a warning and leaves the stack unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0219, 0414
namespace Handelabra
{
    [RequireComponent(typeof(Button))]
    public class PushViewControllerOnClick : MonoBehaviour
    {
        public string LevelName;

        void Awake()
        {
            Button btn = GetComponent<Button>();
            if (btn != null)
            {
                btn.onClick.AddListener(Push);
            }
        }

        private void Push()
        {
            if (!string.IsNullOrEmpty(LevelName))
            {
                MenuController.PushViewController(LevelName);
            }
            else
            {
                Debug.LogWarning("LevelName not set on PushViewControllerOnClick", this);
            }
        }
    }
}
#pragma warning restore
