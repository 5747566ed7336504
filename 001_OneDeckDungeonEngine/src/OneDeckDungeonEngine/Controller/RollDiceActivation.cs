using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// Represents an Activation where heroes roll dice.
    /// </summary>
    public class RollDiceActivation : Activation
    {
        /// <summary>
        /// Contains the dice that can be rolled.
        /// </summary>
        public IEnumerable<Die> DiceToRoll { get; private set; }


        /// <summary>
        /// Contains any necessary info about dice to roll. Can include fixed roll numbers.
        /// </summary>
        public Dictionary<Die, int> FixedRollResults { get; private set; }

        /// <summary>
        /// Contains the triggering RollDiceAction.
        /// </summary>
        public RollDiceAction RollDiceAction { get; private set; }
        /// <summary>
        /// If TRUE, we notify effects that function when DiceAreRolled.
        /// </summary>
        public bool NotifyEffectsWhenDiceAreRolled { get; private set; }

        public RollDiceReason RollDiceReason { get; private set; }


        /// <summary>
        /// This activation always reveals rolled dice values.
        /// </summary>
        public override RevealInformationType? RevealedInformationType
        {
            get
            {
                return RevealInformationType.RolledDiceValues;
            }
        }

        /// <summary>
        /// By default effects are notified when the dice are rolled; pass notifyEffects false to
        /// skip that. decisionMakers and response may be left null.
        /// </summary>
        public RollDiceActivation(GameController gameController, BaseController source, IEnumerable<Die> diceToRoll, RollDiceReason reason, IEnumerable<HeroCardController> decisionMakers = null, Action<Activation> response = null, bool notifyEffects = true)
            : base(gameController, source, decisionMakers, response, false, false)
        {
            DiceToRoll = diceToRoll;
            NotifyEffectsWhenDiceAreRolled = notifyEffects;

            RollDiceReason = reason;
        }

        /// <summary>
        /// Finalize how dice should be rolled and should choose their values.
        /// </summary>
        /// <param name="fixedRollResults"></param>
        public void GiveInfo(Dictionary<Die, int> fixedRollResults)
        {
            // A single die shouldn't have 2 fixed roll results.
            if (DiceToRoll.Count() < fixedRollResults.Count())
            {
                // A count mismatch is only logged. The map is still stored and applied, and dice
                // without an entry get no fixed result.
                Log.Error("View called DiceActivation.GiveInfo(), but the number of dice requiring fixed roll results is greater than the number of dice (" + DiceToRoll.Count() + ")");
            }

            // Every die to roll should have a fixed roll result.
            if (DiceToRoll.Count() > fixedRollResults.Count())
            {
                Log.Error("View called DiceActivation.GiveInfo(), but the number of dice requiring fixed roll results is less than the number of dice (" + DiceToRoll.Count() + ")");
            }

            // Save those values so that dice can roll them.
            FixedRollResults = fixedRollResults;

            // Each die's next roll is fixed here, so GiveInfo has to be called before DoActivation
            // rolls the dice.
            foreach (var die in FixedRollResults.Keys)
            {
                die.FixNextRollResult(fixedRollResults[die]);
            }
        }

        public override void DoActivation()
        {
            // The activation deactivates itself before rolling. RollDiceAction stays null until
            // this method runs.
            DeactivateSelf();

            // View was queried, so now create the RollDiceAction.
            RollDiceAction = RollDice(DiceToRoll, NotifyEffectsWhenDiceAreRolled);
        }

        public override string ToFriendlyString()
        {
            return "Roll Dice: " + DiceToRoll.ToCommaList(d => d.ToFriendlyString());
        }
    }
}
