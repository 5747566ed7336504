/*
 * Makes its GameObject clickable so that a click activates objectToShow, and adds a Button when
 * none is there.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra
{
    public class ShowOnClick : MonoBehaviour
    {
        public Transform objectToShow;

        void Awake()
        {
            // Add a Button if there isn't one already, then add the click callback.
            Button button = GetComponent<Button>();
            if (button == null) {

                button = gameObject.AddComponent<Button>();
                // A Button added here gets no transition, so the graphic looks the same on hover
                // and press.
                button.transition = Selectable.Transition.None;
            }
            // Done in Awake, so each component adds its listener once.
            button.onClick.AddListener(ShowObject);
        }

        public void ShowObject()
        {
            if (objectToShow != null) {
                objectToShow.gameObject.SetActive(true);
            }
        }
    }
}
