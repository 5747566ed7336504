/*
 * Shows tutorial goals, accomplished-goal notices and popups. Accomplished goals and popups share
 * one queue, and Update shows the next item only while both the popup panel and the
 * accomplished-goal panel are inactive, so items appear one at a time in the order queued.
 * CanGameProceed reports the same condition, letting the game wait while either panel is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Boomlagoon.JSON;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class TutorialPanel : MonoBehaviour
    {
        public TutorialManager TutorialManager;
        public TutorialGoalBox[] GoalBoxes;

        public RectTransform GoalPanel;

        public GameObject AccomplishedGoalPanel;
        public TextMeshProUGUI AccomplishedGoalTitleLabel;
        public TextMeshProUGUI AccomplishedGoalDescriptionLabel;

        public GameObject PopupPanel;
        public TextMeshProUGUI PopupLabel;

        /// <summary>
        /// Holds TutorialGoal and TutorialPopup items in arrival order; any other type is dequeued
        /// and ignored.
        /// </summary>
        private Queue<object> _thingsToShow = new Queue<object>();

        private void Update()
        {
            if (!PopupPanel.activeSelf && !AccomplishedGoalPanel.activeSelf)
            {
                if (_thingsToShow.Count > 0)
                {
                    var thing = _thingsToShow.Dequeue();
                    if (thing is TutorialGoal)
                    {
                        ShowAccomplishedGoal(thing as TutorialGoal);
                    }
                    else if (thing is TutorialPopup)
                    {
                        ShowPopup(thing as TutorialPopup);
                    }
                }
            }
        }
        
        public bool CanGameProceed()
        {
            return (!AccomplishedGoalPanel.activeSelf &&
                !PopupPanel.activeSelf);
        }

        public void UpdateGoals(IEnumerable<TutorialGoal> goals)
        {
            // Every box is cleared and hidden first, so boxes beyond the new goal count stay
            // empty.
            foreach (var goalBox in GoalBoxes)
            {
                goalBox.Clear();
                goalBox.gameObject.SetActive(false);
            }

            int i = 0;
            foreach (var goal in goals)
            {
                // One box per goal in order; there must be no more goals than GoalBoxes entries.
                var goalBox = GoalBoxes[i];
                goalBox.gameObject.SetActive(true);
                // The foreach variable is fresh per iteration, so each box's callback shows its
                // own goal.
                goalBox.Configure(goal, () => ShowGoalInfo(goal));

                i++;
            }
        }

        public void EnqueueAccomplishedGoal(TutorialGoal goal)
        {
            _thingsToShow.Enqueue(goal);
        }

        public void EnqueuePopup(TutorialPopup popup, string overrideText)
        {
            _thingsToShow.Enqueue(popup);
            // The popup's text is replaced with its template-resolved form and marked as
            // scheduled; ShowPopup later displays this stored text.
            popup.Text = TextHelper.ReplaceTemplates(overrideText, null);
            popup.WillBeShown = true;
        }

        public void ShowGoalInfo(TutorialGoal goal)
        {
            // Opens the popup panel directly, outside the queue, which also holds back queued
            // items until it closes.
            PopupPanel.SetActive(true);
            var goalText = $"<b>Goal: {goal.Title}</b>\n\n{goal.Description}";
            PopupLabel.text = TextHelper.ReplaceTemplates(goalText, null);
        }

        private void ShowAccomplishedGoal(TutorialGoal goal)
        {
            AccomplishedGoalPanel.SetActive(true);
            AccomplishedGoalTitleLabel.text = TextHelper.ReplaceTemplates(goal.Title, null);
            AccomplishedGoalDescriptionLabel.text = TextHelper.ReplaceTemplates(goal.Description, null);
        }
        
        private void ShowPopup(TutorialPopup popup)
        {
            // The sound plays only when the panel was not already open.
            if (!PopupPanel.activeSelf)
            {
                EffectsHelper.PlayEffect("TutorialPopup", true, 1f, 0f, 1f);
            }
            PopupPanel.SetActive(true);
            PopupLabel.text = popup.Text;
            // Marked shown and saved at once, so the shown flag is stored as soon as the popup
            // appears.
            popup.HasBeenShown = true;
            TutorialManager.SaveHintState();
        }

        public void StopHintsClicked()
        {
            // Persists the disabled setting before turning hints off, which also hides this panel.
            PlayerPrefsX.SetBool("EnableHints", false);
            PlayerPrefsX.Save();
            TutorialManager.EnableHints(false);
        }
    }
}
