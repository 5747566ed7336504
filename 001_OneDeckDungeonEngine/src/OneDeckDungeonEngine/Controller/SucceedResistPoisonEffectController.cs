/*
 * Makes resisting poison succeed automatically. It is offered only while the resist-poison state
 * is current and a roll activation for poison dice only is active. Before each action, a
 * poison-only roll deactivates this effect's own potion activation, so the potion can't be used
 * once the roll is under way. DoEffect deactivates those roll activations, moves the poison die
 * out of the game unless it is already there or has no location, and resolves the resist as a
 * success.
 */
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    //SKILL. SLEET. QUESTION --
    //What if you roll 1 and 6?  Do you resist poison still?
    //No.
    public class SucceedResistPoisonEffectController : EffectController
    {
        public SucceedResistPoisonEffectController(GameController gameController, Effect effect) : base(gameController, effect)
        {
            StartWatchingActions();            
        }

        public override bool CanBeActivatedNow()
        {
            // All is true for an empty dice list, so a roll activation with no dice also counts as
            // poison-only.
            return IsActivated<RollDiceActivation>(a => a.DiceToRoll.All(d => d.DieType == DieType.Poison)) && IsCurrentState(StateType.ResistPoison);
        }

        public override void BeforeAction(GameAction action)
        {
            // Finds the potion activation whose potion runs this effect; without one there is
            // nothing to withdraw.
            PotionActivation potionActivation = this.FindActivations<PotionActivation>(pa => pa.PotionController.EffectController == this).FirstOrDefault();
            if (potionActivation != null)
            {
                if (IsRollDiceAction(action, a => a.DiceBeingRolled.All(d => d.DieType == DieType.Poison)))
                {
                    Deactivate(potionActivation);
                }
            }
        }

        public override void DoEffect()
        {
            Deactivate(a => (a is RollDiceActivation) && (a as RollDiceActivation).DiceToRoll.All(d => d.DieType == DieType.Poison));
            // A die already out of the game, or without a location, is not moved again.
            if (PoisonDie.OwnerLocation != null && !PoisonDie.OwnerLocation.IsOutOfGame)
            {
                MoveDie(PoisonDie, OutOfGame, MoveDieReason.Effect);
            }            
            // No roll is passed, so the outcome comes only from autoSucceed.
            ResistPoison(null, autoSucceed: true);
        }
    }
}
