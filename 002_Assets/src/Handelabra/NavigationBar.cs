/*
 * Drives a navigation bar's title and optional right button from values set in the inspector or by
 * code. Start applies the configured title and button state once, and the setters store each new
 * value before updating whichever label and button references are assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

#pragma warning disable 0219, 0414
namespace Handelabra
{
    public class NavigationBar : MonoBehaviour
    {
        // Linked components
        public Button BackButton;
        public TextMeshProUGUI TitleLabel;
        public Button RightButton;
        public TextMeshProUGUI RightButtonLabel;

        // Configurables
        public string Title;
        public bool ShowRightButton;
        public string RightButtonTitle;
        public UnityEvent RightButtonClicked;

        void Start()
        {
            SetTitle(Title);
            SetRightButtonVisible(ShowRightButton, RightButtonTitle);
        }

        public void RightButtonClicked_Internal()
        {
            // Does nothing when no listeners have been hooked to RightButtonClicked.
            RightButtonClicked?.Invoke();
        }

        public void SetTitle(string text)
        {
            // A null or empty title is ignored, so the previous Title and label text stay as they
            // were.
            if (!string.IsNullOrEmpty(text))
            {
                Title = text;
                if (TitleLabel != null)
                {
                    TitleLabel.text = Title;
                }
            }
        }

        public void SetRightButtonVisible(bool show, string title)
        {
            // The values are stored even if RightButton is not assigned, so the fields always show
            // the last state that was requested.
            ShowRightButton = show;
            RightButtonTitle = title;
            if (RightButton != null)
            {
                if (RightButtonLabel != null)
                {
                    RightButtonLabel.text = title;
                }
                // Hides the whole button object, label included, instead of just disabling clicks.
                RightButton.gameObject.SetActive(show);
            }
        }
    }
}
#pragma warning restore
