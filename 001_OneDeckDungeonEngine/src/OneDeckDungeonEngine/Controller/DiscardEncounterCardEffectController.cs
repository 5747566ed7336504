/*
 * Discards the current encounter card and ends the encounter: it returns all encounter dice to the
 * general supply, moves the card to discard, deactivates every activation, sets the next state to
 * end of encounter and starts watching actions. While IsEndingState is set, the activation query
 * allows only activations with a potion somewhere among their sources. The flag is cleared, and
 * watching stops, when the game changes state away from the use-skills-and-place-dice state.
 */
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class DiscardEncounterCardEffectController : EffectController
    {
        /// <summary>
        /// No beneficiary hero has to be chosen; the one-player hero is used automatically.
        /// </summary>
        public override bool RequiresBeneficiaryHero
        {
            get
            {
                return false;
            }
        }

        public override HeroCardController AutomaticBeneficiaryHero
        {
            get
            {
                return OnePlayerHero;
            }
        }

        /// <summary>
        /// Stored in the effect's property bag rather than a field, and read as false when never
        /// set.
        /// </summary>
        public bool IsEndingState
        {
            get
            {
                return (bool)GetPropertyBool("IsEndingState", false);
            }

            set
            {
                SetPropertyBool("IsEndingState", value);
            }
        }

        public DiscardEncounterCardEffectController(GameController gameController, Effect effect) : base(gameController, effect)
        {
            AddToAskList(AskType.ActivationCanBeActivatedOrEnabled);
        }

        public override void DoEffect()
        {
            // The flag is raised first, so the activation query already applies the potions-only
            // rule during the steps that follow.
            IsEndingState = true;
            ReturnAllEncounterDiceToGeneralSupply();
            MoveCard(CurrentEncounterCardController, Discard);
            DeactivateAll();
            SetNextState(StateType.EndOfEncounter);
            StartWatchingActions();
        }

        public override void AfterAction(GameAction action)
        {
            // Ending window closes on leaving the place-dice state; the watcher is then removed so
            // later state changes are ignored.
            if (IsChangeStateAction(action, a => a.FromStateController.IsStateType(StateType.UseSkillsPlaceDice)))
            {
                IsEndingState = false;
                StopWatchingActions();
            }
        }

        public override bool? AskIfActivationCanBeActivatedOrEnabled(Activation activation)
        {
            if (IsEndingState)
            {
                //One Deck Dungeon Rulebook - the discarded encounter card:
                //This encounter card may not use skills, dice, etc., but hero potions can be used.
                if (activation.GetSourcesRecursive().Any(bc => bc is PotionController))
                {
                    return true;
                }
                return false;
            }
            // Outside the ending window the base answer stands.
            return base.AskIfActivationCanBeActivatedOrEnabled(activation);
        }
    }
}
