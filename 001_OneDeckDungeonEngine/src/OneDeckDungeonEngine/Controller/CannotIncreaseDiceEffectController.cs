/*
 * Blocks every increase to die values while this effect is registered: it joins the die-increase
 * query at construction and always answers it with false.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class CannotIncreaseDiceEffectController : EffectController
    {
        public CannotIncreaseDiceEffectController(GameController gameController, Effect effect)
            : base(gameController, effect)
        {
            AddToAskList(AskType.DieValuesCanBeIncreased);
        }

        public override bool? AskIfDieValuesCanBeIncreased()
        {
            return false;
        }
    }
}
