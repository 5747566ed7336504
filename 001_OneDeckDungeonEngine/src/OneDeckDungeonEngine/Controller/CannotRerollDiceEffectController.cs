/*
 * Forbids rerolling dice: it registers for the reroll query at construction and answers every such
 * query with false, instead of deferring to the base answer.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    //If NAME_ONE cannot reroll dice,
    //do not reroll dice.
    public class CannotRerollDiceEffectController : EffectController
    {
        public CannotRerollDiceEffectController(GameController gameController, Effect effect) : base(gameController, effect)
        {
            AddToAskList(AskType.DiceCanBeRerolled);
        }

        public override bool? AskIfDiceCanBeRerolled()
        {
            return false;
        }
    }
}
