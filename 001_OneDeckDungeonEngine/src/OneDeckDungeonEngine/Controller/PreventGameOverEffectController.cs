/*
 * An effect controller with an empty DoEffect that exposes a GameOverAction property only this
 * class can set.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class PreventGameOverEffectController : EffectController
    {
        public GameOverAction GameOverAction { get; private set; }

        #region Constructors

        public PreventGameOverEffectController(GameController gameController, Effect effect) 
            : base(gameController, effect)
        {
        }

        #endregion Constructors


        public override void DoEffect()
        {
        }
    }
}
