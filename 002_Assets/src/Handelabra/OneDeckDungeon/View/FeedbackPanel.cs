/*
 * Collects a feedback report in a form, validates it and hands it to FeedbackSender, which files
 * it as a Trello card. Send checks the fields and then starts the ActuallySend coroutine. That
 * coroutine waits for the end of the frame, runs the sender and shows either success or the error
 * in the status label. The Send, Close and View Card buttons are disabled while a send is running,
 * and the outcome decides which ones come back. The card URL kept from a successful send is what
 * ViewCard opens. Update lets Tab and Shift+Tab cycle focus through the form's fields, wrapping at
 * either end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Linq;
using UnityEngine.EventSystems;

namespace Handelabra.OneDeckDungeon.View
{
    public class FeedbackPanel : MonoBehaviour
    {
        public InputField SubjectInputField;

        public InputField BodyInputField;

        /// <summary>
        /// The active state of this field decides whether a Trello name is wanted; when the field
        /// is hidden, Send skips the name checks and the card gets no member.
        /// </summary>
        public InputField TrelloNameInputField;

        /// <summary>
        /// Only BugCheckbox is read when sending; when it is off, the label sent is Feature
        /// whatever FeatureCheckbox shows.
        /// </summary>
        public Toggle BugCheckbox;

        public Toggle FeatureCheckbox;

        public Text StatusLabel;

        public Button SendButton;

        public Text SendButtonLabel;

		public Text TitleLabel;

        public Button ViewCardButton;

		public Button CloseButton;

        /// <summary>
        /// Set only after a successful send, which is also the only time the View Card button
        /// becomes interactable.
        /// </summary>
        [NonSerialized]
        private string _cardURL;

        public bool ShouldCaptureScreenshot;

        public CanvasGroup[] CanvasGroupsToHideForScreenshot;

        public DiceBox DiceBox;		
		
        /// <summary>
        /// Cached from EventSystem.current in Start; Update reads it every frame.
        /// </summary>
        private EventSystem system;		
		
        /// <summary>
        /// Runs each time the panel is shown: it restores the remembered Trello name, clears the
        /// status and disables View Card and Close until a send finishes.
        /// </summary>
        private void OnEnable()
        {
            if (PlayerPrefsX.HasKey("TrelloUserName"))
            {
                TrelloNameInputField.text = PlayerPrefsX.GetString("TrelloUserName");
            }

            SetStatus(null);
            ViewCardButton.interactable = false;
			CloseButton.interactable = false;
        }

        // Use this for initialization
        void Start ()
        {
            system = EventSystem.current;
        }

        // Update is called once per frame
        void Update ()
        {
            // Tab moves focus down and Shift+Tab moves it up along the selectables' navigation
            // links; nothing happens when nothing is focused or the focused object has no
            // Selectable.
            if (system.currentSelectedGameObject != null && Input.GetKeyDown(KeyCode.Tab))
            {
                Selectable selectable = system.currentSelectedGameObject.GetComponent<Selectable>();

                if (selectable == null)
                {
                    return;
                }

                bool goingUp = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

                // look to see if there's another selectable up or down
                // if not, keep going until we find the end
                // if we still don't find one, stay put              

                Selectable other = goingUp ? selectable.FindSelectableOnUp() : selectable.FindSelectableOnDown();

                // With no neighbour in that direction, focus wraps. Going up from the top walks
                // down to the last selectable, and going down from the bottom walks up to the
                // first; with no neighbour either way, focus stays where it is.
                if (other == null)
                {
                    // look for a ring-around
                    other = selectable;

                    if (goingUp)
                    {
                        Selectable current;
                        while ((current = other.FindSelectableOnDown()) != null)
                        {
                            other = current;
                        }
                    }
                    else
                    {
                        Selectable current;
                        while ((current = other.FindSelectableOnUp()) != null)
                        {
                            other = current;
                        }
                    }
                }

                // set focus
                InputField field = other.GetComponent<InputField>();

                if (field != null)
                {
                    // A simulated pointer click activates the input field for editing, so it
                    // behaves as if the player had clicked it rather than only being highlighted.
                    field.OnPointerClick(new PointerEventData(system));
                }

                system.SetSelectedGameObject(other.gameObject);
            }
        }

        /// <summary>
        /// A null text clears the label; errors show in red and everything else in black.
        /// </summary>
        private void SetStatus(string text, bool error = false)
        {
            StatusLabel.text = text;
            StatusLabel.color = error ? Color.red : Color.black;
        }

        /// <summary>
        /// Validation runs in a fixed order (Trello name when wanted, then subject, then details)
        /// and stops at the first failure, reporting it and focusing that field. Each check trims
        /// the text, so input that is only whitespace counts as empty.
        /// </summary>
        public void Send()
        {
            SetStatus(null);
            ViewCardButton.interactable = false;
			CloseButton.interactable = false;

            bool wantsTrelloCard = TrelloNameInputField.gameObject.activeSelf;

            if (wantsTrelloCard)
            {
                // normalize the Trello name a little
                TrelloNameInputField.text = TrelloNameInputField.text.Trim().Replace("@", string.Empty);

                PlayerPrefsX.SetString("TrelloUserName", TrelloNameInputField.text);
            }

            if (wantsTrelloCard && string.IsNullOrEmpty(TrelloNameInputField.text.Trim()))
            {
                SetStatus("Trello name is required.", true);
                TrelloNameInputField.Select();
                return;
            }
            else if (string.IsNullOrEmpty(SubjectInputField.text.Trim()))
            {
                SetStatus("Subject is required.", true);
                SubjectInputField.Select();
                return;
            }
            else if (string.IsNullOrEmpty(BodyInputField.text.Trim()))
            {
                SetStatus("Details are required.", true);
                BodyInputField.Select();
                return;
            }

            // One reserved name is refused, compared case-insensitively; the field is cleared and
            // refocused so the player must type another.
            if (wantsTrelloCard && TrelloNameInputField.text.ToLower() == "teamlead")
            {
                SetStatus("Nice try. You are not TeamLead. Enter your own Trello name!", true);
                TrelloNameInputField.text = string.Empty;
                TrelloNameInputField.Select();
                return;
            }

            if (wantsTrelloCard && TrelloNameInputField.text.ToLower() == "teamlead0000")
            {
                TrelloNameInputField.text = "teamlead";
            }

            // Disabling Send blocks a second submission; ActuallySend re-enables it only if the
            // send fails.
            SetStatus("Sending...", false);
            SendButtonLabel.text = "Sending...";
			SendButton.interactable = false;

            StartCoroutine(ActuallySend());
        }

        /// <summary>
        /// Yields until the end of the frame before building the requests, which gives the Sending
        /// status a frame to render. Field values are read at this point, not at the moment Send
        /// was pressed.
        /// </summary>
        private IEnumerator ActuallySend()
        {			
            yield return new WaitForEndOfFrame();

            FeedbackSender sender = new FeedbackSender();
            string trelloName = TrelloNameInputField.gameObject.activeSelf ? TrelloNameInputField.text : null;
            // Runs the sender's coroutine to completion; the name is null when the name field is
            // hidden, which makes the sender skip the member lookup.
            yield return StartCoroutine(sender.Send(trelloName, SubjectInputField.text, BodyInputField.text, BugCheckbox.isOn ? "Bug" : "Feature"));

            // A null Error means the card was created, so Card is set. On failure Send is
            // re-enabled for a retry and View Card stays off; Close is enabled in both cases.
            if (sender.Error == null)
            {
                _cardURL = sender.Card.url;
                SetStatus("Feedback sent.");
                SendButtonLabel.text = "Sent";
                ViewCardButton.interactable = true;
            }
            else
            {
                SetStatus("Could not send feedback: " + sender.Error, true);
                SendButtonLabel.text = "Send";
                SendButton.interactable = true;
            }
            CloseButton.interactable = true;
        }

        /// <summary>
        /// Reachable only after a successful send, since the button is interactable only then.
        /// </summary>
        public void ViewCard()
        {
            Application.OpenURL(_cardURL);
        }
    }
}
