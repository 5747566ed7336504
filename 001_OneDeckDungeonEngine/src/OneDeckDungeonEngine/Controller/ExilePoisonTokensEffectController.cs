/*
 * Moves a fixed number of poison tokens from the general supply out of the game each time a
 * watched action meets the effect's conditions. Watching starts in the constructor, and after
 * every action the conditions are checked at After timing; a match runs DoEffect.
 */
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ExilePoisonTokensEffectController : EffectController
    {
        public int AmountOfPoisonTokens { get; private set; }

        public ExilePoisonTokensEffectController(GameController gameController, Effect effect,
            int amountOfPoisonTokens, IEnumerable<Condition> conditions) : base(gameController, effect, conditions)
        {
            StartWatchingActions();
            AmountOfPoisonTokens = amountOfPoisonTokens;
        }

        public override void AfterAction(GameAction action)
        {
            int? amount = 0;
            // With null Conditions the effect never fires on its own; amount only fills the ref
            // parameter and is not used here.
            if (Conditions != null && DoesGameActionMeetCondition(action, ActionTiming.After, ref amount))
            {
                DoEffect();
            }
        }

        public override void DoEffect()
        {
            // Passes the full stored amount; how a short supply is handled is up to the move
            // action.
            MovePoisonTokens(GeneralSupply, OutOfGame, AmountOfPoisonTokens, MovePoisonTokensReason.Effect);
        }
    }
}
