/*
 * When run, reduces the time charged by a pending SpendTimeAction by lowering its amount by the
 * prevented amount.
 */
using System;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class PreventSpendingTimeAction : GameAction
    {
        public SpendTimeAction SpendTimeAction { get; private set; }
        public int AmountOfTimeBeingPrevented { get; private set; }

        public PreventSpendingTimeAction(GameController gameController, Game game, BaseController source, SpendTimeAction action, int timePrevented) : base(gameController, game, source)
        {
            this.SpendTimeAction = action;
            // Negative input is clamped to 0, so this action can only lower the time spent. For
            // example, -2 becomes 0 and the adjustment changes nothing.
            this.AmountOfTimeBeingPrevented = Math.Max(0, timePrevented);
        }

        public override void DoAction()
        {
            this.SpendTimeAction.AdjustTimeAmount(-this.AmountOfTimeBeingPrevented);
        }

        public override string ToFriendlyString()
        {
            // The log text compares the prevented amount with the original amount, for example
            // "prevented 1 out of 3 time spending".
            return this.SourceString + " prevented " + this.AmountOfTimeBeingPrevented + " out of " + this.SpendTimeAction.OriginalAmountOfTimeBeingSpent + " time spending.";
        }
    }
}
