/*
 * Caps peril time payments at one: before a peril payment of more than one time, the excess is
 * prevented.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SetPerilOptionCostEffectController : EffectController
    {
        public SetPerilOptionCostEffectController(GameController gameController, Effect effect) : base(gameController, effect)
        {
        }

        public override void BeforeAction(GameAction action)
        {
            // Payments of one time or less, and all non-peril time, pass untouched.
            if (IsSpendTimeAction(action, (SpendTimeAction a) => a.AmountOfTimeBeingSpent > 1 && a.SpendTimeReason == SpendTimeReason.PerilPayment))
            {
                SpendTimeAction spendTimeAction = action as SpendTimeAction;
                // num is one minus the amount, so -num is the excess: paying 3 gives num -2, so 2
                // is prevented and 1 is still paid.
                int num = 1 - spendTimeAction.AmountOfTimeBeingSpent;
                PreventSpendingTime(spendTimeAction, -num);
            }
        }

        /// <summary>
        /// Empty because the cap works entirely in BeforeAction.
        /// </summary>
        public override void DoEffect()
        {            
        }
    }
}
