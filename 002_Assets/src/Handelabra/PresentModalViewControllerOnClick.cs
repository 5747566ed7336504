/*
 * Makes a button open a scene as a modal on top of the current one. Awake hooks the click, and on
 * each click the scene name, optional root object name and string arguments are passed on to
 * MenuController.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0219, 0414
namespace Handelabra
{
    [RequireComponent(typeof(Button))]
    public class PresentModalViewControllerOnClick : MonoBehaviour
    {
        public string LevelName;
        /// <summary>
        /// May be left empty, in which case the scene name followed by "ViewController" is used.
        /// </summary>
        public string ViewControllerName;
        /// <summary>
        /// Passed as the params array, so each string reaches ConfigureWithParameters as a separate
        /// element.
        /// </summary>
        public string[] Arguments;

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
                MenuController.PresentModalViewController(LevelName, ViewControllerName, Arguments);
            }
            else
            {
                Debug.LogWarning("LevelName not set on PresentModalViewControllerOnClick", this);
            }
        }
    }
}
#pragma warning restore
