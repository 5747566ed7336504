/*
 * Lets the player pick dice for a SelectDiceActivation. Each offered die gets a toggle, and a
 * confirm button's label and interactability follow how many toggles are on. For exile choices it
 * also spawns general-supply dice into a dice box. When the source is a spend-time effect, it
 * animates time icons from the source skill to the supply panel. Confirming hands the checked dice
 * to the activation and proceeds. Deactivate hides the toggles and the button, then removes the
 * general-supply dice that were not selected.
 */
using System.Linq;
using DiceMaster;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class SelectDiceActivationView : ActivationView
    {
        public DiceUIPanel DiceUIPanel;
        public DimmingPanel DimmingPanel;
        public HeroesPanel HeroesPanel;
        public DiceSupplyPanel DiceSupplyPanel;

        public override void Activate(Activation activation)
        {
            var selectDice = activation as SelectDiceActivation;
            Debug.LogFormat("Select dice: min {0} max {1}", selectDice.MinimumNumberOfDice, selectDice.MaximumNumberOfDice);

            if (selectDice.SelectDiceReason == SelectDiceReason.ExileDice)
            {
                // handle generalSupply

                if (selectDice.DiceChoices.Any(d => d.OwnerLocation.IsGeneralSupply))
                {

                    // Takes the last value in ActiveDiceBoxes' enumeration order; the
                    // general-supply dice are spawned there so they can be toggled like the pool
                    // dice.
                    var diceBox = GameViewController.ActiveDiceBoxes.Values.Last();

                    diceBox.SpawnSelectionDice(selectDice.DiceChoices.Where(d => d.OwnerLocation.IsGeneralSupply));
                }

                // animate spend time in the case of reusable features

                if (selectDice.Source is SpendTimeEffectController)
                {
                    // The direct source is the effect, so the source chain is walked to find the
                    // first SkillController behind it; without one, or without its view, no
                    // animation runs.
                    var sources = selectDice.GetSourcesRecursive();
                    var spendTimeController = sources.OfType<SkillController>().FirstOrDefault();


                    if (spendTimeController != null)
                    {
                        var spendTimeSourceSkillView = HeroesPanel.FindSkillView(spendTimeController);


                        if (spendTimeSourceSkillView != null)
                        {
                            var spendTimeActionView = GameViewController.GameActionViewFactory.GetComponent<SpendTimeActionView>();

                            // One time icon is animated from the skill view to the dice supply
                            // panel, as a coroutine running on this component.
                            StartCoroutine(spendTimeActionView.AnimateTimeIcons(1, spendTimeSourceSkillView.transform, DiceSupplyPanel.transform));
                        }
                    }
                }

            }

            foreach (var die in selectDice.DiceChoices)
            {
                // A die starts checked only if it is in the suggested selection; a null suggestion
                // leaves every toggle off.
                var isSuggested = selectDice.SuggestedSelection != null && selectDice.SuggestedSelection.Contains(die);
                DiceUIPanel.ShowDieToggle
                (
                    die: die,
                    visible: true,
                    isOn: isSuggested,
                    listener: (value) => {

                        PointerSFX.PlayPickupDieSound();

                        var toggles = selectDice.DiceChoices.Select(d => DiceUIPanel.GetDieToggle(d));

                        var checkedCount = toggles.Count(t => t.isOn);

                        // Enforces the maximum: with a maximum of 2 and a third die checked,
                        // checkedCount is 3, so the first other checked toggle in DiceChoices
                        // order is switched off and the newly checked one stays on.
                        if (selectDice.MaximumNumberOfDice.HasValue && checkedCount > selectDice.MaximumNumberOfDice)
                        {
                            var thisToggle = DiceUIPanel.GetDieToggle(die);
                            var otherToggle = toggles.FirstOrDefault(t => t.isOn && t != thisToggle);

                            if (otherToggle != null)
                            {
                                otherToggle.isOn = false;
                            }
                        }

                        var isConfirmButtonInteractable = true;

                        // With a minimum of 2 and one die checked, the confirm button is disabled;
                        // with no minimum it stays enabled.
                        if (selectDice.MinimumNumberOfDice.HasValue && checkedCount < selectDice.MinimumNumberOfDice)
                        {
                            isConfirmButtonInteractable = false;
                        }

                        DiceUIPanel.ConfirmButton.interactable = isConfirmButtonInteractable;
                        UpdateConfirmText(selectDice);
                    }
                );
            }

            DiceUIPanel.ShowConfirmButton(selectDice.DiceChoices, () => {

                // Holds the checked dice themselves, in DiceChoices order, and these are what
                // GiveInfo receives before the activation proceeds.
                var selectedCount = selectDice.DiceChoices.Where(d =>
                {
                    var toggle = DiceUIPanel.GetDieToggle(d);
                    return toggle.isOn;
                }).ToList();

                Debug.Log("Selected dice: " + selectedCount.ToRecursiveString());
                selectDice.GiveInfo(selectedCount);

                ProceedWithActivation(selectDice);
            });


            var confirmButtonInteractable = true;

            // install validation
            if (selectDice.MinimumNumberOfDice.HasValue)
            {
                // Initial validation counts the suggested selection, which matches the toggles
                // just set; with a minimum of 2 and one suggested die, confirm starts disabled.
                var initialSelectedCount = 0;

                if (selectDice.SuggestedSelection != null)
                {
                    initialSelectedCount = selectDice.SuggestedSelection.Count();
                }

                if (selectDice.MinimumNumberOfDice.Value > initialSelectedCount)
                {
                    confirmButtonInteractable = false;
                }


            }

            DiceUIPanel.ConfirmButton.interactable = confirmButtonInteractable;
            UpdateConfirmText(selectDice);

            DimmingPanel.Show();
        }

        /// <summary>
        /// Builds the label from the live toggle count and the reason. Two dice checked for
        /// DiscardDice gives "Discard 2 dice" and one gives "Discard 1 die"; reasons not listed
        /// keep "Select".
        /// </summary>
        private void UpdateConfirmText(SelectDiceActivation activation)
        {
            // refresh confirm text
            var toggles = activation.DiceChoices.Select(d => DiceUIPanel.GetDieToggle(d));
            var checkedCount = toggles.Count(t => t.isOn);
            var dieString = checkedCount == 1 ? "die" : "dice";
            var confirmFormat = "Select {0} {1}";
            switch (activation.SelectDiceReason)
            {
                case SelectDiceReason.ChangeDice:
                    confirmFormat = "Change {0} {1}";
                    break;
                case SelectDiceReason.DiscardDice:
                    confirmFormat = "Discard {0} {1}";
                    break;
                case SelectDiceReason.RollingDice:
                    confirmFormat = "Roll {0} {1}";
                    break;
                case SelectDiceReason.IncreaseDice:
                    confirmFormat = "Increase {0} {1}";
                    break;
                case SelectDiceReason.RerollDice:
                    confirmFormat = "Reroll {0} {1}";
                    break;
                case SelectDiceReason.HeroicFeatDiceToRoll:
                    confirmFormat = "Roll {0} {1}";
                    break;
                case SelectDiceReason.ExileDice:
                    confirmFormat = "Exile {0} {1}";
                    break;
            }
            var confirmString = string.Format(confirmFormat, checkedCount, dieString);
            DiceUIPanel.ConfirmLabel.text = confirmString;
        }

        public override bool Deactivate(Activation activation)
        {

            var selectDice = activation as SelectDiceActivation;
            foreach (var die in selectDice.DiceChoices)
            {
                // Hides each toggle and clears its listener, so later toggle changes no longer
                // reach this activation.
                DiceUIPanel.ShowDieToggle(
                    die: die,
                    visible: false,
                    isOn: false,
                    listener: null
                );
            }

            DiceUIPanel.HideConfirmButton();

            if (selectDice.SelectDiceReason == SelectDiceReason.ExileDice)
            {
                // Only general-supply dice were spawned for this selection, so those not selected
                // are removed from their dice boxes; when nothing was selected, all of them go.
                var removableDice = selectDice.DiceChoices.Where(d => d.OwnerLocation.IsGeneralSupply);

                if (selectDice.SelectedDice != null && selectDice.SelectedDice.Count() > 0)
                {
                    removableDice = removableDice.Except(selectDice.SelectedDice);
                }

                foreach (var die in removableDice)
                {
                    var diceMasterDie = GameViewController.FindDie(die);

                    diceMasterDie.GetComponent<GameDie>().DiceBox.RemoveDie(diceMasterDie);
                }
            }

            DimmingPanel.Hide();

            return true;
        }
    }
}
