using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// An activation to allow hero(es) to select any number of dice from a group of dice.
    /// </summary>
    public class SelectDiceActivation : Activation
    {
        /// <summary>
        /// The dice to choose from.
        /// </summary>
        public IEnumerable<Die> DiceChoices { get; private set; }

        /// <summary>
        /// If flagged, the minimum and maximum # of dice to choose is the dice chocies.
        /// </summary>
        public int? MaximumNumberOfDice 
        {
            get
            {
                // For All, both the minimum and the maximum equal the number of choices, so every
                // die must be selected.
                if (QuantityOfDice.IsAll)
                {
                    return DiceChoices.Count();
                }

                return QuantityOfDice.MaximumNumber;
            }
        }
        public int? MinimumNumberOfDice
        {
            get
            {
                if (QuantityOfDice.IsAll)
                {
                    return DiceChoices.Count();
                }

                return QuantityOfDice.MinimumNumber;
            }
        }

        public Quantity QuantityOfDice { get; private set; }

        public SelectDiceReason SelectDiceReason { get; private set; }

        /// <summary>
        /// The Response to call after this activation is done.
        /// </summary>
        public Action<Activation> Response { get; private set; }

        public IEnumerable<Die> SelectedDice { get; private set; }

        /// <summary>
        /// If TRUE, DoActivation() calls DeactivateSelf().
        /// </summary>
        private bool DeactivateOnProceed { get; set; }

        /// <summary>
        /// If not null, then the suggested selection of the dice. 
        /// If the intended number of dice is N, this will choose the first
        /// N dice from the list. It may be overridden.
        /// Note that this does not affect anything except for the decision,
        /// it's simply a convenience for the player.
        /// </summary>
        public IEnumerable<Die> SuggestedSelection { get; set; }

        /// <summary>
        /// The response is handed to the base activation and also kept here.
        /// </summary>
        public SelectDiceActivation(GameController gameController, BaseController source, Quantity quantityOfDice, IEnumerable<Die> diceToActivate, SelectDiceReason reason, Action<Activation> response, IEnumerable<HeroCardController> decisionMakers = null, bool deactivateOnProceed = true, IEnumerable<Die> suggestedSelection = null)
            : base(gameController, source, decisionMakers, response, false, false)
        {
            DiceChoices = diceToActivate;
            QuantityOfDice = quantityOfDice;
            SelectDiceReason = reason;
            Response = response;
            DeactivateOnProceed = deactivateOnProceed;
            SuggestedSelection = suggestedSelection;
        }

        /// <summary>
        /// The view informs the controller which dice were chosen to be used for this activation.
        /// </summary>
        /// <param name="selectedDice"></param>
        public void GiveInfo(IEnumerable<Die> selectedDice)
        {
            // A count outside the bounds is only logged, and the selection is stored either way.
            if (MaximumNumberOfDice != null && selectedDice.Count() > MaximumNumberOfDice)
            {
                Log.Error("View called DiceActivation.GiveInfo(), but the number of dice selected is greater than the maximum number allowed (" + MaximumNumberOfDice + ")");
            }
            else if (MinimumNumberOfDice != null && selectedDice.Count() < MinimumNumberOfDice)
            {
                Log.Error("View called DiceActivation.GiveInfo(), but the number of dice selected is less than the minimum number (" + MinimumNumberOfDice + ")");
            }

            SelectedDice = selectedDice;
        }

        public override void DoActivation()
        {
            // With deactivateOnProceed false, the activation stays active after DoActivation.
            if (DeactivateOnProceed)
            {
                DeactivateSelf();
            }
        }

        public override string ToFriendlyString()
        {
            string diceChoices = DiceChoices.ToCommaList(d => d.ToFriendlyString());
            string quantityOfDice = "which";
            // A number is shown only when the minimum equals the maximum. Exactly 2 reads "Select
            // 2 dice to discard"; otherwise the text reads "which".
            if (MinimumNumberOfDice != null && MaximumNumberOfDice != null && MinimumNumberOfDice == MaximumNumberOfDice)
            {
                quantityOfDice = ((int) MinimumNumberOfDice) + "";
            }


            // The RollingDice and SwapDiceValues messages leave out the count.
            switch (SelectDiceReason)
            {
                case SelectDiceReason.RollingDice:
                    return "Select dice to roll: " + diceChoices;

                case SelectDiceReason.HeroicFeatDiceToRoll:
                    return "Select " + quantityOfDice + " heroic feat's dice to roll: " + diceChoices;

                case SelectDiceReason.DiscardDice:
                    return "Select " + quantityOfDice + " dice to discard: " + diceChoices;

                case SelectDiceReason.ChangeDice:
                    return "Select " + quantityOfDice + " dice to change: " + diceChoices;

                case SelectDiceReason.RerollDice:
                    return "Select " + quantityOfDice + " dice to reroll: " + diceChoices;

                case SelectDiceReason.SwapDiceValues:
                    return "Select dice to swap their values: " + diceChoices;

                case SelectDiceReason.ExileDice:
                    return "Select " + quantityOfDice + " dice to exile: " + diceChoices;
                    
                default:
                    return "WARNING: Unknown SelectDiceActivation.SelectDiceReason.";
            }
        }
    }
}
