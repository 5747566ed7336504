/*
 * Keeps the poison token when resisting poison fails, by answering the token-removal query with
 * false for a failed attempt and deferring to the base answer on success.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    //If resisting poison fails,
    //a poison token is not removed anyway.
    public class DoNotRemovePoisonTokenEffectController : EffectController
    {
        public DoNotRemovePoisonTokenEffectController(GameController gameController, Effect effect)
            : base(gameController, effect)
        {
            AddToAskList(AskType.PoisonTokenIsRemovedWhenResistingPoison);
        }

        public override bool? AskIfPoisonTokenIsRemovedWhenResistingPoison(bool wasSuccessful)
        {
            if(!wasSuccessful)
            {
                return false;
            }
            
            // A successful resist keeps the default token removal.
            return base.AskIfPoisonTokenIsRemovedWhenResistingPoison(wasSuccessful);
        }
        
        /// <summary>
        /// Empty because the whole effect lives in the query answer.
        /// </summary>
        public override void DoEffect()
        {
        }

    }
}
