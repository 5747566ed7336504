/*
 * Makes a button pop navigation back to the scene named in LevelName. Awake hooks the click, and
 * an empty name only logs a warning instead of navigating.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0219, 0414
namespace Handelabra
{
    [RequireComponent(typeof(Button))]
    public class PopToViewControllerOnClick : MonoBehaviour
    {
        public string LevelName;

        void Awake()
        {
            Button btn = GetComponent<Button>();
            if (btn != null)
            {
                btn.onClick.AddListener(Pop);
            }
        }

        private void Pop()
        {
            // The name must already be in the pushed stack; otherwise MenuController only logs a
            // warning and nothing is loaded.
            if (!string.IsNullOrEmpty(LevelName))
            {
                MenuController.PopToViewController(LevelName);
            }
            else
            {
                Debug.LogWarning("LevelName not set on PopToViewControllerOnClick", this);
            }
        }
    }
}
#pragma warning restore
