/*
 * A game action that changes one die's value by a relative amount while keeping the die within 1
 * to 6. The constructor records the starting value and limits the amount against that value.
 * DoAction applies the limited amount and then records the value the die ends up with.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class AdjustDieValueAction : GameAction
    {
        public Die DieBeingAdjusted { get; private set; }

        /// <summary>
        /// The die's value at the time the action was created.
        /// </summary>
        public int DieValueBeforeAdjustment { get; private set; }

        /// <summary>
        /// This is the amount after KeepWithinAdjustmentRange has limited it against the current
        /// value and the bounds 1 and 6. It stays 0 when the die had no value.
        /// </summary>
        public int DieValueAdjustment { get; private set; }

        public int? DieValueAfterAction { get; private set; }

        public AdjustDieValueAction(GameController gameController, Game game, BaseController source, Die die, int adjustment)
            : base(gameController, game, source)
        {
            DieBeingAdjusted = die;
            if (die.CurrentValue != null)
            {
                DieValueBeforeAdjustment = die.CurrentValue.Value;
                DieValueAdjustment = adjustment.KeepWithinAdjustmentRange(die.CurrentValue.Value, 1, 6);
            }
            else
            {
                Log.Warning("AdjustDieValueAction was created on a Die with a null CurrentValue.");
            }
        }

        public override void DoAction()
        {
            // A zero amount, including the no-value case, leaves the die untouched, but the after
            // value is still recorded.
            if (DieValueAdjustment != 0)
            {
                DieBeingAdjusted.AdjustValue(DieValueAdjustment);
            }
            DieValueAfterAction = DieBeingAdjusted.CurrentValue;
        }

        public override string ToFriendlyString()
        {
            // The text reads the die's live value rather than DieValueAfterAction.
            return "Die " + DieBeingAdjusted.DieType + " " + DieValueBeforeAdjustment + " was adjusted by " + DieValueAdjustment + " to " 
                + DieBeingAdjusted.CurrentValue.Value + ".";
        }
    }
}
