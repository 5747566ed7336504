/*
 * Picks the view component for an activation, and decides whether a new activation may start while
 * other activations and game actions are still being processed. GetViewForActivation tests the
 * activation's runtime type against a chain of type checks. It fetches the matching view component
 * from this same GameObject and gives it the GameViewController. CanActivateSimultaneously runs
 * its checks in a fixed order, and the first decisive check returns. Moving a rule therefore
 * changes which earlier true or false hides it. It also asks the MoveDieActionView on
 * GameActionViewFactory whether a die is still animating.
 */
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class ActivationViewFactory : MonoBehaviour
    {
        /// <summary>
        /// Used only to reach the MoveDieActionView component when checking whether a die is still
        /// being animated.
        /// </summary>
        public GameActionViewFactory GameActionViewFactory;

        public ActivationView GetViewForActivation(Activation activation, GameViewController viewController)
        {
            ActivationView view = null;
            // `is` also matches subclasses, so the first branch whose type fits wins. The view
            // must be a component on this GameObject, or GetComponent yields null.
            if(activation is ChallengeBoxActivation)
                view = GetComponent<ChallengeBoxActivationView>();
            else if(activation is ClaimLootActivation)
                view = GetComponent<ClaimLootActivationView>();
            else if(activation is ContinueActivation)
                view = GetComponent<ContinueActivationView>();
            else if(activation is ConvertDiceToHeroicDieActivation)
                view = GetComponent<ConvertDiceToHeroicDieActivationView>();
            else if(activation is ConvertExperienceToPotionActivation)
                view = GetComponent<ConvertExperienceToPotionActivationView>();
            else if(activation is DescendActivation)
                view = GetComponent<DescendActivationView>();
            else if(activation is EnterRoomOrFleeActivation)
                view = GetComponent<EnterRoomOrFleeActivationView>();
            else if(activation is ExploreActivation)
                view = GetComponent<ExploreActivationView>();
            else if(activation is HeroicFeatActivation)
                view = GetComponent<HeroicFeatActivationView>();
            else if(activation is PerilOptionsActivation)
                view = GetComponent<PerilOptionsActivationView>();
            else if(activation is PotionActivation)
                view = GetComponent<PotionActivationView>();
            else if(activation is RollDiceActivation)
                view = GetComponent<RollDiceActivationView>();
            else if(activation is SelectCardActivation)
                view = GetComponent<SelectCardActivationView>();
            else if(activation is SelectChallengeBoxActivation)
                view = GetComponent<SelectChallengeBoxActivationView>();
            else if(activation is SelectDiceActivation)
                view = GetComponent<SelectDiceActivationView>();
            else if(activation is SelectDieTypeActivation)
                view = GetComponent<SelectDieTypeActivationView>();
            else if(activation is SelectEffectActivation)
                view = GetComponent<SelectEffectActivationView>();
            else if(activation is SelectNumberActivation)
                view = GetComponent<SelectNumberActivationView>();
            else if(activation is SelectSkillActivation)
                view = GetComponent<SelectSkillActivationView>();
            else if(activation is SkillActivation)
                view = GetComponent<SkillActivationView>(); 
            else if(activation is TakeNewLootActivation)
                view = GetComponent<TakeNewLootActivationView>();   
            // One component instance serves every activation of its type, so the controller is
            // assigned again on each lookup.
            if(view != null)
                view.GameViewController = viewController;   
            else
            {
                // An unmatched type or a missing component logs an error and pauses the editor
                // through Debug.Break. The caller then receives null.
                Debug.LogErrorFormat("No ActivationView found for {0}", activation);
                Debug.Break();
            } 
            return view;
        }

        public bool CanActivateSimultaneously(Activation nextActivation, IEnumerable<Activation> processingActivations, IEnumerable<GameAction> processingGameActions)
        {
            // A state change, or an explore or open-door action, in progress blocks every new
            // activation, even persistent ones, because these checks run first.
            if(processingGameActions.Any(a => a is ChangeStateAction))
                return false;
            if(processingGameActions.Any(a => a is ExploreAction || a is OpenDoorAction))
                return false;
            // Once the two blocking checks pass, these five types may always start alongside
            // whatever is processing.
            if(nextActivation is ContinueActivation)
                return true;
            if(nextActivation is ChallengeBoxActivation)
                return true;
            if(nextActivation is ConvertDiceToHeroicDieActivation)
                return true;
            if(nextActivation is SkillActivation)
                return true;
            if(nextActivation is PotionActivation)
                return true;
            // All on an empty sequence is true, so when nothing is processing this returns true.
            // Every later check therefore sees at least one non-persistent processing activation.
            if(nextActivation.IsPersistent || processingActivations.All(a => a.IsPersistent))
                return true;
            // Only one dice selection may be processing at a time.
            if(nextActivation is SelectDiceActivation)
            {
                if(processingActivations.Any(a => a is SelectDiceActivation))
                    return false;
            }
            // Dice selection and rolling wait while a die is moving, either as a pending
            // MoveDieAction or as a die still animating in its view.
            if(nextActivation is SelectDiceActivation || nextActivation is RollDiceActivation)
            {
                if(processingGameActions.Any(a => a is MoveDieAction) || GameActionViewFactory.GetComponent<MoveDieActionView>().IsAnimatingDie)
                    return false;
                return true;
            }
            if(nextActivation is ExploreActivation || nextActivation is SelectCardActivation)
            {
                // Two enabled card selections whose choices are all heroes may not run together.
                // For example, a second enabled hero pick is refused while an enabled hero pick is
                // processing. All is also true for empty CardChoices.
                if(nextActivation is SelectCardActivation && processingActivations.Any(a => a is SelectCardActivation))
                {
                    SelectCardActivation sca = nextActivation as SelectCardActivation;
                    if(sca.IsEnabled)
                    {
                        if(sca.CardChoices.All(c => c.IsHero))
                        {
                            IEnumerable<SelectCardActivation> processingSCAs = processingActivations.Where(a => a is SelectCardActivation).Cast<SelectCardActivation>();
                            if(processingSCAs.Any(a => a.IsEnabled && a.CardChoices.All(c => c.IsHero)))
                                return false;
                        }
                    }                     
                }
                // Card selection and exploring wait until no card is being moved.
                if(processingGameActions.Any(a => a is MoveCardAction))
                    return false;
                return true;
            }
            if(nextActivation is SelectEffectActivation)
                return true;
            if(nextActivation is DescendActivation)                
                return true;
            // Allowed when every processing activation is disabled, since none of them is waiting
            // on input.
            if(processingActivations.All(a => !a.IsEnabled))
                return true;
            if(nextActivation is HeroicFeatActivation)
                return true;
            if(nextActivation is ConvertExperienceToPotionActivation)
                return true;   
            if(nextActivation is TakeNewLootActivation)
                return true;      
            // Any type not accepted above starts only when no activation is processing.
            return processingActivations.Count() == 0;
        }
    }
}
