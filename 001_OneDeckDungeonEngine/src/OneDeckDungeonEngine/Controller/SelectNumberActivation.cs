/*
 * Represents a prompt to pick one number from a fixed list, either a die value or a die value to
 * reroll. GiveInfo accepts only a listed number. Anything else is logged and ignored, so
 * SelectedNumber stays null until a valid number arrives. DoActivation only deactivates the
 * activation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SelectNumberActivation : Activation
    {
        public IEnumerable<int> NumberChoices { get; private set; }
        public SelectNumberReason SelectNumberReason { get; private set; }
        /// <summary>
        /// Null until GiveInfo receives a number from NumberChoices. A later valid call replaces
        /// it.
        /// </summary>
        public int? SelectedNumber { get; private set; }

        public SelectNumberActivation(GameController gameController, BaseController source, IEnumerable<HeroCardController> decisionMakers, IEnumerable<int> numberChoices, SelectNumberReason reason, Action<Activation> response)
            : base(gameController, source, decisionMakers, response, false, true)
        {
            this.NumberChoices = numberChoices;
            this.SelectNumberReason = reason;
        }

        public void GiveInfo(int selectedNumber)
        {
            // With choices 1, 3 and 5, a call with 4 logs a warning and keeps the previous
            // selection.
            if (!this.NumberChoices.Contains(selectedNumber))
            {
                Log.Warning("View called SelectNumberActivation.GiveInfo(" + selectedNumber + "), however that is not among the NumberChoices: " + this.NumberChoices.ToCommaList());
                return;
            }
            this.SelectedNumber = selectedNumber;
        }

        public override void DoActivation()
        {
            DeactivateSelf();
        }

        public override string ToFriendlyString()
        {
            switch (this.SelectNumberReason)
            {
                case SelectNumberReason.DieValue:
                    return "Select die value: " + NumberChoices.ToCommaList();
                case SelectNumberReason.DieValueToReroll:
                    return "Select die value to reroll: " + NumberChoices.ToCommaList();
                default:
                    return "WARNING: Unknown SelectDiceActivation.SelectedNumberReason.";
            }
        }
    }
}
