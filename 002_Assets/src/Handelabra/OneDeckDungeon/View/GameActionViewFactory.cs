/*
 * Maps each engine GameAction to the GameActionView component that animates it, and decides
 * whether two actions may be animated together. GetViewForAction tests the action's runtime type
 * against a fixed chain of type checks and fetches the matching view component from this same
 * GameObject, so every view type it names must be attached alongside the factory. The chosen view
 * is given the caller's GameViewController before it is returned. CanShowSimultaneously compares
 * two actions and answers true only when both arguments are the same action.
 */
using UnityEngine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class GameActionViewFactory : MonoBehaviour
    {
        /// <summary>
        /// Returns the view component for the action's type, or null when the type is not in the
        /// chain or its component is not attached here. Since GetComponent returns the component
        /// already on this GameObject, every action of a given type shares one view instance, and
        /// that view's GameViewController is overwritten on each call.
        /// </summary>
        public GameActionView GetViewForAction(GameAction action, GameViewController viewController)
        {
            // Stays null when no branch matches, which leads to the error path below; a null
            // action also matches no branch.
            GameActionView view = null;

            // Branches are tested top to bottom and the first match wins. Because 'is' also
            // matches derived types, an action class that inherits from one listed earlier would
            // get that earlier view, so more specific types must sit above their bases when
            // entries are added.
            if (action is AdjustChallengeBoxValueAction)
            {
                view = GetComponent<AdjustChallengeBoxValueActionView>();
            }
            else if (action is AdjustDieValueAction)
            {
                view = GetComponent<AdjustDieValueActionView>();
            }
            else if (action is AdjustPotionTokensAction)
            {
                view = GetComponent<AdjustPotionTokensActionView>();
            }
            else if (action is AdjustStairsTokensAction)
            {
                view = GetComponent<AdjustStairsTokensActionView>();
            }
            else if (action is AdjustSufferConsequencesValuesAction)
            {
                view = GetComponent<AdjustSufferConsequencesValuesActionView>();
            }
            else if (action is CancelAction)
            {
                view = GetComponent<CancelActionView>();
            }
            else if (action is ChangeStateAction)
            {
                view = GetComponent<ChangeStateActionView>();
            }
            else if (action is ConvertDiceToHeroicDieAction)
            {
                view = GetComponent<ConvertDiceToHeroicDieActionView>();
            }
            else if (action is ConvertExperienceToPotionAction)
            {
                view = GetComponent<ConvertExperienceToPotionActionView>();
            }
            else if (action is DescendAction)
            {
                view = GetComponent<DescendActionView>();
            }
            else if (action is EnterRoomAction)
            {
                view = GetComponent<EnterRoomActionView>();
            }
            else if (action is ExploreAction)
            {
                view = GetComponent<ExploreActionView>();
            }
            else if (action is FleeAction)
            {
                view = GetComponent<FleeActionView>();
            }
            else if (action is GainExperiencePointsAction)
            {
                view = GetComponent<GainExperiencePointsActionView>();
            }
            else if (action is GainItemAction)
            {
                view = GetComponent<GainItemActionView>();
            }
            else if (action is GainSkillAction)
            {
                view = GetComponent<GainSkillActionView>();
            }
            else if (action is GameOverAction)
            {
                view = GetComponent<GameOverActionView>();
            }
            else if (action is GatherDiceAction)
            {
                view = GetComponent<GatherDiceActionView>();
            }
            else if (action is HealDamageAction)
            {
                view = GetComponent<HealDamageActionView>();
            }
            else if (action is IdentifyPotionAction)
            {
                view = GetComponent<IdentifyPotionActionView>();
            }
            else if (action is IncreaseDungeonFloorAction)
            {
                view = GetComponent<IncreaseDungeonFloorActionView>();
            }
            else if (action is LeaveRoomAction)
            {
                view = GetComponent<LeaveRoomActionView>();
            }
            else if (action is LevelUpAction)
            {
                view = GetComponent<LevelUpActionView>();
            }
            else if (action is MoveCardAction)
            {
                view = GetComponent<MoveCardActionView>();
            }
            else if (action is MoveDieAction)
            {
                view = GetComponent<MoveDieActionView>();
            }
            else if (action is MovePoisonTokensAction)
            {
                view = GetComponent<MovePoisonTokensActionView>();
            }
            else if (action is OpenDoorAction)
            {
                view = GetComponent<OpenDoorActionView>();
            }
            else if (action is PreventSpendingTimeAction)
            {
                view = GetComponent<PreventSpendingTimeActionView>();
            }
            else if (action is PreventWoundsAction)
            {
                view = GetComponent<PreventWoundsActionView>();
            }
            else if (action is ReplaceSkillAction)
            {
                view = GetComponent<ReplaceSkillActionView>();
            }
            else if (action is ResistPoisonAction)
            {
                view = GetComponent<ResistPoisonActionView>();
            }
            else if (action is RevealDungeonBossAction)
            {
                view = GetComponent<RevealDungeonBossActionView>();
            }
            else if (action is RollDiceAction)
            {
                view = GetComponent<RollDiceActionView>();
            }
            else if (action is SetActivationsEnabledAction)
            {
                view = GetComponent<SetActivationsEnabledActionView>();
            }
            else if (action is SetChallengeBoxArmorAction)
            {
                view = GetComponent<SetChallengeBoxArmorActionView>();
            }
            else if (action is SetChallengeBoxDiceCapacityAction)
            {
                view = GetComponent<SetChallengeBoxDiceCapacityActionView>();
            }
            else if (action is SetChallengeBoxDieTypeAction)
            {
                view = GetComponent<SetChallengeBoxDieTypeActionView>();
            }
            else if (action is SetChallengeBoxValueAction)
            {
                view = GetComponent<SetChallengeBoxValueActionView>();
            }
            else if (action is SetDieLockedAction)
            {
                view = GetComponent<SetDieLockedActionView>();
            }
            else if (action is SetDieMustCoverArmorBoxAction)
            {
                view = GetComponent<SetDieMustCoverArmorBoxActionView>();
            }
            else if (action is SetDieMustSpendOnSkillAction)
            {
                view = GetComponent<SetDieMustSpendOnSkillActionView>();
            }
            else if (action is SetDieValueAction)
            {
                view = GetComponent<SetDieValueActionView>();
            }
            else if (action is SetPerilOptionAction)
            {
                view = GetComponent<SetPerilOptionActionView>();
            }
            else if (action is SetTakeDamageValuesAction)
            {
                view = GetComponent<SetTakeDamageValuesActionView>();
            }
            else if (action is ShuffleCardsAction)
            {
                view = GetComponent<ShuffleCardsActionView>();
            }
            else if (action is SkipStateAction)
            {
                view = GetComponent<SkipStateActionView>();
            }
            else if (action is SpendTimeAction)
            {
                view = GetComponent<SpendTimeActionView>();
            }
            else if (action is SufferConsequencesAction)
            {
                view = GetComponent<SufferConsequencesActionView>();
            }
            else if (action is SwapDiceValuesAction)
            {
                view = GetComponent<SwapDiceValuesActionView>();
            }
            else if (action is TakeDamageAction)
            {
                view = GetComponent<TakeDamageActionView>();
            }
            else if (action is UseHeroicFeatAction)
            {
                view = GetComponent<UseHeroicFeatActionView>();
            }
            else if (action is UsePotionAction)
            {
                view = GetComponent<UsePotionActionView>();
            }
            else if (action is UseSkillAction)
            {
                view = GetComponent<UseSkillActionView>();
            }

            // A branch can match and still yield null if its view component was never added to
            // this GameObject, so both cases end in the same error.
            if (view != null)
            {
                // The view reads the controller from this property while it animates, so it is
                // assigned on every lookup rather than once.
                view.GameViewController = viewController;
            }
            else
            {
                // Formats the action through its ToString, then Debug.Break pauses the Unity
                // editor and does nothing in a player build; execution still continues and the
                // caller receives null.
                Debug.LogErrorFormat("No GameActionView found for {0}", action);
                Debug.Break();
            }

            // Callers must handle a null return for unmapped actions.
            return view;
        }

        /// <summary>
        /// Answers whether two actions may be animated together. Only the same action compared with
        /// itself returns true.
        /// </summary>
        public bool CanShowSimultaneously(GameAction a, GameAction b)
        {
            // identical actions can be shown at once
            if (a == b)
            {
                return true;
            }

            // game over rearranges the whole layout so overlapping it would be weird
            if (a is GameOverAction || b is GameOverAction)
            {
                return false;
            }

            // moving the same die simultaneously is weird
            if (a is MoveDieAction && b is MoveDieAction)
            {
                // Both casts succeed because of the type checks above; DieBeingMoved is compared
                // with ==, so the same die on both moves is refused.
                var moveA = a as MoveDieAction;
                var moveB = b as MoveDieAction;
                if (moveA.DieBeingMoved == moveB.DieBeingMoved)
                {
                    return false;
                }
            }

            // Pairs that pass every check above also get false here, so, for example, two
            // MoveDieActions on different dice are still not allowed together.
            return false;
        }
    }
}
