/*
 * A hero card in the new-game list that marks heroes needing a purchase and, once a checklist
 * controller is attached, shows the hero's chosen focus and basic skill. ConfigureWithChecklist
 * subscribes four handlers to the controller and redraws both panels. When a focus or basic skill
 * is chosen, the handlers store its identifier in PlayerPrefsX and redraw. The allowed checks
 * defer to DLCHelper playability.
 */
using System.Linq;
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

namespace Handelabra.OneDeckDungeon.View
{
    public class NewGameHeroItemView : HeroCardView
    {
        public GameObject FocusPanel;
        public TextMeshProUGUI FocusLabel;
        public SkillView BasicSkillView;
        public GameObject RequiresPurchaseIndicator;
        public Image RequiresPurchaseImage;
        public DoubleClickToggle Toggle;

        public Color ForestOfShadowsTintColor;

        /// <summary>
        /// Set only through ConfigureWithChecklist; marked NonSerialized so Unity never stores the
        /// controller reference.
        /// </summary>
        [System.NonSerialized]
        private ChecklistController _checklist;

        public NewGameHeroItemView() : base() { }

        public override void Configure(CardController controller, bool frontSide)
        {
            base.Configure(controller, frontSide);

            UpdatePurchaseIndicator();

            // Only heroes whose expansion identifier is "ForestOfShadows" get the tinted purchase
            // image; others keep its current color.
            if (RequiresPurchaseImage != null && controller.ExpansionIdentifier == "ForestOfShadows")
            {
                RequiresPurchaseImage.color = ForestOfShadowsTintColor;
            }
        }

        public void UpdatePurchaseIndicator()
        {
            if (RequiresPurchaseIndicator != null)
            {
                // The marker is visible exactly when DLCHelper reports the hero as not playable.
                RequiresPurchaseIndicator.SetActive(!DLCHelper.IsHeroPlayable(Card.Identifier));
            }
        }

        public void ConfigureWithChecklist(ChecklistController checklist)
        {
            // Detaching from the previous controller first means a repeat call, even with the same
            // controller, never leaves handlers subscribed twice, and an old controller no longer
            // calls into this view.
            if (_checklist != null)
            {
                _checklist.OnFocusChosenInvoker -= HandleFocusChosen;
                _checklist.OnBasicSkillChosenInvoker -= HandleBasicSkillChosen;
                _checklist.IsFocusAllowedInvoker -= IsFocusAllowed;
                _checklist.IsBasicSkillAllowedInvoker -= IsBasicSkillAllowed;
            }

            _checklist = checklist;
            if (checklist != null)
            {
                checklist.OnFocusChosenInvoker += HandleFocusChosen;
                checklist.OnBasicSkillChosenInvoker += HandleBasicSkillChosen;
                _checklist.IsFocusAllowedInvoker += IsFocusAllowed;
                _checklist.IsBasicSkillAllowedInvoker += IsBasicSkillAllowed;
            }

            ShowFullCard.Checklist = checklist;

            // These run even with a null controller, in which case both panels are hidden.
            DisplayChosenFocus();
            DisplayChosenBasicSkill();
        }

        /// <summary>
        /// Toggles the focus panel; the panel stays hidden when there is no controller or no
        /// choosable focus.
        /// </summary>
        void DisplayChosenFocus()
        {
            bool active = false;
            if (_checklist != null && _checklist.Checklist.ChoosableFocuses.Count() > 0)
            {
                active = true;

                var focus = _checklist.Checklist.ChosenFocus;

                // With nothing chosen yet, the first choosable focus is chosen and re-read, so the
                // label always has a title to show.
                if (focus == null)
                {
                    // Choose the first focus as default
                    _checklist.ChooseFocus(_checklist.Checklist.ChoosableFocuses.First());
                    focus = _checklist.Checklist.ChosenFocus;
                }

                FocusLabel.text = focus.Title;
            }

            FocusPanel.SetActive(active);
        }

        void DisplayChosenBasicSkill()
        {
            bool active = false;
            if (_checklist != null && _checklist.Checklist.ActiveTalents.Any(t => t.TalentType == TalentType.BasicSkill))
            {
                active = true;

                // show skill view with basic skill, etc..
                var gameIdentifiers = new Dictionary<string, Checklist>();
                gameIdentifiers[HeroCard.Identifier] = _checklist.Checklist;

                var game = new Game("DragonsCave", new string[] { HeroCard.Identifier }, GameConstants.CoreGamePotions, null, Difficulty.Veteran, gameIdentifiers, null);
                GameController controller = new GameController(game);

                BasicSkillView.Configure(controller.HeroCardControllers.First().BasicSkillController, false);
            }

            BasicSkillView.gameObject.SetActive(active);
        }

        /// <summary>
        /// Needs a non-null controller from ConfigureWithChecklist; otherwise this throws
        /// NullReferenceException.
        /// </summary>
        public void ToggleFocus()
        {
            _checklist.ToggleChosenFocus();
        }

        public void ToggleBasicSkill()
        {
            _checklist.ToggleChosenBasicSkill();
        }

        private bool IsFocusAllowed(ChecklistController controller, Focus focus)
        {
            return DLCHelper.IsFocusPlayable(focus.Identifier);
        }

        private void HandleFocusChosen(ChecklistController controller, Focus focus)
        {
            // Campaign and standalone games keep separate stored choices, so picking in one does
            // not overwrite the other.
            var key = controller.Campaign == null
                ? GameConstants.GetChecklistFocusKey(this.HeroCard.Identifier)
                : GameConstants.GetCampaignChecklistFocusKey(this.HeroCard.Identifier);

            // A null focus means the choice was cleared, so the stored key is deleted rather than
            // written.
            if (focus != null)
            {
                PlayerPrefsX.SetString(key, focus.Identifier);
            }
            else
            {
                PlayerPrefsX.DeleteKey(key);
            }

            DisplayChosenFocus();
        }

        private bool IsBasicSkillAllowed(ChecklistController controller, BasicSkillCardDefinition basicSkill)
        {
            return DLCHelper.IsBasicSkillPlayable(basicSkill.Identifier);
        }

        private void HandleBasicSkillChosen(ChecklistController controller, BasicSkillCardDefinition basicSkill)
        {
            // Same campaign/standalone key split as for focuses.
            var key = controller.Campaign == null
                ? GameConstants.GetChecklistBasicSkillKey(this.HeroCard.Identifier)
                : GameConstants.GetCampaignChecklistBasicSkillKey(this.HeroCard.Identifier);

            if (basicSkill != null)
            {
                PlayerPrefsX.SetString(key, basicSkill.Identifier);
            }
            else
            {
                PlayerPrefsX.DeleteKey(key);
            }

            DisplayChosenBasicSkill();

            // The full-size skill is refreshed only while the full-card panel is closed: it is
            // hidden, then shown again for a non-null skill, so a cleared skill leaves it hidden.
            if (!ShowFullCard.FullCardPanel.gameObject.activeSelf)
            {
                BasicSkillView.HideFullSize();

                if (basicSkill != null)
                {
                    BasicSkillView.ShowFullSize();
                }
            }
        }
    }
}
