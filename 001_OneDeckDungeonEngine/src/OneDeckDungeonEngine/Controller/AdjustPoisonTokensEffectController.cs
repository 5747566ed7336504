/*
 * After any state-change action, if the effect's conditions are met, adds one poison token through
 * AdjustPoisonTokensOnHero with no hero given; calling DoEffect directly applies the same
 * single-token adjustment.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class AdjustPoisonTokensEffectController : EffectController
    {
        public AdjustPoisonTokensEffectController(GameController gameController, Effect effect, IEnumerable<Condition> conditions)
            : base(gameController, effect, conditions)
        {
        }

        public override void AfterAction(GameAction action)
        {
            if (IsChangeStateAction(action) && IsConditionMet())
            {
                DoEffect();
            }
        }

        public override void DoEffect()
        {
            AdjustPoisonTokensOnHero(
                null,
                1,
                MovePoisonTokensReason.Effect);
        }
    }
}
