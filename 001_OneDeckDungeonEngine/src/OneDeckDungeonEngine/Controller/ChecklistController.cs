/*
 * Drives the checklist screen. It works out how many checkmarks the player may spend, marks and
 * unmarks talent checkboxes, chooses a focus and a basic skill, and resets everything on prestige.
 * Each change made here to the Checklist model is followed by a call to the view's subscribed
 * delegates so the view can redraw. Marks are pushed on an undo stack, which UndoLastCheckmark
 * pops newest first and Prestige empties. The toggle methods call IsFocusAllowedInvoker or
 * IsBasicSkillAllowedInvoker for each candidate, so the view sets those delegates before toggling.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ChecklistController
    {
        public delegate void CheckboxChangedEvent(ChecklistController controller, Checkbox checkbox);
        /// <summary>
        /// Invoked once per checkbox whose checked state changes, whether from marking, undo or
        /// prestige.
        /// </summary>
        public CheckboxChangedEvent OnCheckboxChangedInvoker;

        public delegate void FocusChosenEvent(ChecklistController controller, Focus focus);
        public FocusChosenEvent OnFocusChosenInvoker;

        public delegate bool FocusAllowedHandler(ChecklistController controller, Focus focus);
        /// <summary>
        /// Filter supplied by the view; ToggleChosenFocus cycles only through focuses for which it
        /// returns true.
        /// </summary>
        public FocusAllowedHandler IsFocusAllowedInvoker;

        public delegate void BasicSkillChosenEvent(ChecklistController controller, BasicSkillCardDefinition basicSkill);
        public BasicSkillChosenEvent OnBasicSkillChosenInvoker;

        public delegate bool BasicSkillAllowedHandler(ChecklistController controller, BasicSkillCardDefinition basicSkill);
        public BasicSkillAllowedHandler IsBasicSkillAllowedInvoker;

        public Checklist Checklist { get; private set; }
        public Game Game { get; private set; }
        public Campaign Campaign { get; private set; }
        public int TotalEarnedCheckmarks { get; private set; }
        public int CheckmarksRemaining { get; private set; }
        public CheckboxColor CheckboxColor { get; private set; }
        public bool CanUndoMark { get { return _recentlyMarkedBoxes.Count > 0; } }

        //The view can provide an identifier so that if the hero changes the view can refresh accordingly
        public string HeroIdentifier { get; set; }

        /// <summary>
        /// Undo history of boxes marked through this controller, newest on top; CanUndoMark is true
        /// while it holds any.
        /// </summary>
        private Stack<Checkbox> _recentlyMarkedBoxes = new Stack<Checkbox>();

        /// <summary>
        /// Initializes the checklist controller with the checkmarks earned in the game.  The identifier of the hero shown in the view must also be passed in, so that the view can tell when it needs to refresh.
        /// </summary>
        public ChecklistController(Checklist checklist, Game game, Campaign campaign, string heroIdentifier)
        {
            this.Checklist = checklist;
            this.Game = game;
            this.Campaign = campaign;
            this.HeroIdentifier = heroIdentifier;

            // Without a game the checkmark counts stay at zero, so rule-following MarkCheckbox
            // calls fail, and CheckboxColor keeps its default.
            if(game != null)
            {
                //Available checkmarks are the total earned, capped at the number of unchecked checkboxes on talents.
                var checkmarksUpTo4 = checklist.GetEarnedCheckmarksTotal(game);
                var checkmarksTo4OrOnTalents = checklist.Focuses.Sum(f => f.Talents.Sum(t => t.NumberOfUncheckedCheckboxes));
                // Example: 4 checkmarks earned but only 2 unchecked talent boxes left gives 2
                // spendable checkmarks.
                this.TotalEarnedCheckmarks = Math.Min(checkmarksUpTo4, checkmarksTo4OrOnTalents);
                this.CheckmarksRemaining = this.TotalEarnedCheckmarks;
                this.CheckboxColor = checklist.GetHighestCheckboxColorAllowedToBeChecked(game).Value;
            }

            // When a basic-skill talent is active but no basic skill is chosen yet, the first
            // definition becomes the default. Focus works the same way below whenever any focus is
            // choosable.
            if(checklist.ChosenBasicSkillCardDefinition == null && checklist.ActiveTalents.Any(t => t.TalentType == TalentType.BasicSkill))
            {
                checklist.SetChosenBasicSkill(checklist.BasicSkillCardDefinitions.First());
            }

            if (checklist.ChosenFocus == null && checklist.ChoosableFocuses.Count() > 0)
            {
                checklist.SetChosenFocus(checklist.ChoosableFocuses.First());
            }
        }

        /// <summary>
        /// With followRules, a mark needs a remaining checkmark and a checkable box on the talent,
        /// and it uses the allowed color. Without it, those checks are skipped and the box is
        /// marked red, yet CheckmarksRemaining is still decremented and may drop below zero.
        /// Returns true only if the talent actually marked a box.
        /// </summary>
        public bool MarkCheckbox(Talent talent, bool followRules = true)
        {
            var result = false;
            var checkboxColor = followRules ? CheckboxColor : CheckboxColor.Red;
            if (!followRules || (CheckmarksRemaining > 0 && talent.HasCheckableCheckboxes(Game, Checklist)))
            {
                var checkbox = talent.MarkCheckbox(checkboxColor);
                if (checkbox != null)
                {
                    CheckmarksRemaining--;
                    _recentlyMarkedBoxes.Push(checkbox);
                    NotifyCheckboxChanged(checkbox);
                    result = true;
                    // Earning a basic-skill talent through this mark picks the first basic skill
                    // definition and notifies the view.
                    if(talent.IsEarned && talent.TalentType == TalentType.BasicSkill)
                    {
                        ChooseBasicSkill(Checklist.BasicSkillCardDefinitions.First());
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Unchecks the most recently marked box and gives its checkmark back; does nothing when
        /// the history is empty.
        /// </summary>
        public void UndoLastCheckmark()
        {
            if (_recentlyMarkedBoxes.Count > 0)
            {
                var checkbox = _recentlyMarkedBoxes.Pop();
                checkbox.SetChecked(false);
                CheckmarksRemaining++;
                NotifyCheckboxChanged(checkbox);
            }
        }

        public bool CanMarkCheckbox(Talent talent)
        {
            return CheckmarksRemaining > 0 && talent.HasCheckableCheckboxes(Game, Checklist);
        }

        /// <summary>
        /// Only focuses in ChoosableFocuses are accepted; any other focus leaves the choice
        /// unchanged and returns false without notifying.
        /// </summary>
        public bool ChooseFocus(Focus focus)
        {
            var result = false;
            if (Checklist.ChoosableFocuses.Contains(focus))
            {
                Checklist.SetChosenFocus(focus);
                NotifyFocusChosen(focus);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Advances to the next allowed focus and wraps to the first. With 3 allowed focuses and
        /// the current one at index 2, the index becomes 3, which is not below 3, so it resets to
        /// 0. If the current focus is not among the allowed ones the first allowed focus is chosen;
        /// with none allowed the method returns false.
        /// </summary>
        public bool ToggleChosenFocus()
        {
            var allowedFocuses = Checklist.ChoosableFocuses.Where(f => IsFocusAllowedInvoker(this, f));
            var chosenFocusIndex = allowedFocuses.IndexOf(Checklist.ChosenFocus);
            if (chosenFocusIndex != null)
            {
                if (++chosenFocusIndex >= allowedFocuses.Count())
                    chosenFocusIndex = 0;
            }
            else if (allowedFocuses.Count() > 0)
            {
                chosenFocusIndex = 0;
            }
            if (chosenFocusIndex == null)
                return false;
            var nextFocus = allowedFocuses.ElementAt(chosenFocusIndex.Value);
            return ChooseFocus(nextFocus);
        }

        public bool ChooseBasicSkill(BasicSkillCardDefinition basicSkill)
        {
            var result = false;
            if (Checklist.BasicSkillCardDefinitions.Contains(basicSkill))
            {
                Checklist.SetChosenBasicSkill(basicSkill);
                NotifyBasicSkillChosen(basicSkill);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Cycles through allowed basic skills the same way, starting from the first when the
        /// current choice is not among them.
        /// </summary>
        public bool ToggleChosenBasicSkill()
        {
            var allowedBasicSkills = Checklist.BasicSkillCardDefinitions.Where(b => IsBasicSkillAllowedInvoker(this, b));
            var chosenBasicSkillIndex = allowedBasicSkills.IndexOf(Checklist.ChosenBasicSkillCardDefinition);
            if (chosenBasicSkillIndex != null)
            {
                if (++chosenBasicSkillIndex >= allowedBasicSkills.Count())
                    chosenBasicSkillIndex = 0;
            }
            else
            {
                chosenBasicSkillIndex = 0;
            }
            var nextBasicSkill = allowedBasicSkills.ElementAt(chosenBasicSkillIndex.Value);
            return ChooseBasicSkill(nextBasicSkill);
        }

        /// <summary>
        /// View always determines whether the player completed the checklist.  If the player completed it, call this method for prestige reset; the reset only happens if the checklist is indeed complete.  The logic for checklist completion currently lives in the checklist model.
        /// </summary>
        public void Prestige()
        {
            // Nothing happens unless the model reports the checklist complete. Then the prestige
            // count goes up and every checkbox on every focus's talents is unchecked, with one
            // notification per box. Focus and basic skill are cleared with null notifications, and
            // the undo history is emptied so earlier marks cannot be undone after the reset.
            if (Checklist.IsComplete)
            {
                Checklist.IncrementPrestigeCount();
                foreach (var focus in Checklist.Focuses)
                {
                    foreach (var talent in focus.Talents)
                    {
                        foreach (var checkbox in talent.Checkboxes)
                        {
                            checkbox.SetChecked(false);
                            NotifyCheckboxChanged(checkbox);
                        }
                    }
                }
                Checklist.SetChosenFocus((Focus)null);
                NotifyFocusChosen(null);
                Checklist.SetChosenBasicSkill((BasicSkillCardDefinition)null);
                NotifyBasicSkillChosen(null);
                _recentlyMarkedBoxes.Clear();
            }
        }

        /// <summary>
        /// Calls each subscriber in the delegate's invocation list in turn; with no subscribers the
        /// field is null and nothing is sent. The other two notify methods work the same way.
        /// </summary>
        private void NotifyCheckboxChanged(Checkbox checkbox)
        {
            if(OnCheckboxChangedInvoker != null)
            {
                foreach (var sub in OnCheckboxChangedInvoker.GetInvocationList())
                {
                    ((CheckboxChangedEvent)sub).Invoke(this, checkbox);
                }
            }
        }

        private void NotifyFocusChosen(Focus focus)
        {
            if (OnFocusChosenInvoker != null)
            {
                foreach (var sub in OnFocusChosenInvoker.GetInvocationList())
                {
                    ((FocusChosenEvent)sub).Invoke(this, focus);
                }
            }
        }

        private void NotifyBasicSkillChosen(BasicSkillCardDefinition basicSkill)
        {
            if (OnBasicSkillChosenInvoker != null)
            {
                foreach (var sub in OnBasicSkillChosenInvoker.GetInvocationList())
                {
                    ((BasicSkillChosenEvent)sub).Invoke(this, basicSkill);
                }
            }
        }
    }
}
