/*
 * Lifts the rule that heroes must split damage equally, by answering that query with false;
 * DoEffect is empty because the whole effect lives in the query answer.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    //SKILL:
    //Losing Damage Splitting
    public class IgnoreDamageSplittingEffectController : EffectController
    {
        public IgnoreDamageSplittingEffectController(GameController gameController, Effect effect) : base(gameController, effect)
        {
            AddToAskList(AskType.HeroesMustSplitDamageEqually);
        }

        public override bool? AskIfHeroesMustSplitDamageEqually()
        {
            return false;
        }

        public override void DoEffect()
        {            
        }
    }
}
