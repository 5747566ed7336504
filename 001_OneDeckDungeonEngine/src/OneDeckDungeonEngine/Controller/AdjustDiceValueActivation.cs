/*
 * Represents a pending choice of dice whose values will be adjusted by a fixed amount. The base
 * dice-selection activation holds the dice choices and the selected dice. This type only adds the
 * amount, which the prompt text shows. DoActivation does nothing but deactivate itself, so any
 * adjustment has to come from the response passed in, which reads the selected dice.
 */
using System;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class AdjustDiceValueActivation : SelectDiceActivation
    {
        public int AmountToAdjustDiceBy { get; private set; }

        public AdjustDiceValueActivation(GameController gameController, BaseController source, Model.Quantity quantityOfDice, IEnumerable<Die> diceToActivate,
            SelectDiceReason reason, Action<Activation> response, IEnumerable<HeroCardController> decisionMakers, int amountToAdjustDiceBy)
            : base(gameController, source, quantityOfDice, diceToActivate, reason, response, decisionMakers, true)
        {
            AmountToAdjustDiceBy = amountToAdjustDiceBy;
        }

        public override void DoActivation()
        {
            DeactivateSelf();
        }

        public override string ToFriendlyString()
        {
            // With a maximum of exactly one die the prompt reads like "Select die to adjust its
            // value by 1: ...". Otherwise the plural wording is used.
            string dice = MaximumNumberOfDice.HasValueEqualTo(1) ? "die" : "dice";
            string their = MaximumNumberOfDice.HasValueEqualTo(1) ? "its value" : "their values";
            return "Select " + dice + " to adjust " + their + " by " + AmountToAdjustDiceBy + ": "
                + DiceChoices.ToCommaList(false, false, null, (d) => d.ToFriendlyString()) + ".";
        }
    }
}
