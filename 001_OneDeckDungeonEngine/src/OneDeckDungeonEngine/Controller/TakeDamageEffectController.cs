/*
 * Deals 1 damage, with the Effect reason, when either trigger holds after an action: a
 * change-state action while the effect's conditions are met, or an action that itself meets a
 * condition at After timing.
 */
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class TakeDamageEffectController : EffectController
    {
        public TakeDamageEffectController(GameController gameController, Effect effect, IEnumerable<Condition> conditions) : base(gameController, effect, conditions)
        {
        }

        public override void AfterAction(GameAction action)
        {
            // num is passed only because the condition check takes it by ref; it is not read
            // afterwards.
            int? num = null;
            if ((IsChangeStateAction(action) && IsConditionMet()) ||
                DoesGameActionMeetCondition(action, ActionTiming.After, ref num))
            {
                DoEffect();
            }
        }

        public override void DoEffect()
        {
            this.TakeDamage(1, TakeDamageReason.Effect);
        }
    }
}
