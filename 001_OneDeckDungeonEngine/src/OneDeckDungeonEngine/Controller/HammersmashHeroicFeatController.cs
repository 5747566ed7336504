/*
 * A heroic feat that spends time to roll heroic dice, makes the player discard one, then adds and
 * rolls strength dice from the general supply depending on the values in the owner's dice pool. In
 * solo play the player picks one of two options through ActivateSelectEffect; with more heroes the
 * first option runs directly. RollStrengthDiceResponse runs after the discard, either as the
 * callback passed to SpendTimeToRollDice or from the flow-based DoEffect overload.
 * IsEffectLimitedByAvailableDice reports when the dice supply cannot cover an option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class HammersmashHeroicFeatController : HeroicFeatController
    {
        public HammersmashHeroicFeatController(GameController gameController, HeroicFeat heroicFeat)
            : base(gameController, heroicFeat)
        {
        }

        public override void DoEffect()
        {
            if (NumberOfHeroes == 1)
            {
                List<EffectChoice> choices = new List<EffectChoice>();
                // Choice index 0 runs DoEffect(0), which spends one time and rolls two heroic
                // dice; index 1 runs DoEffect(1), which spends three time and rolls three heroic
                // dice.
                choices.Add(new EffectChoice("{Time}{Arrow}{RollHeroic}{RollHeroic}", () => DoEffect(0), 0));
                choices.Add(new EffectChoice("{Time}{Time}{Time}{Arrow}{RollHeroic}{RollHeroic}{RollHeroic}", () => DoEffect(1), 1));
                ActivateSelectEffect(this, choices, DecisionMakers);
            }
            else
            {
                // With two or more heroes no choice is shown and only the one-time option runs.
                DoEffect(0);
            }
        }

        public override void DoEffect(int index)
        {
            // Any index other than 0 takes the larger option. strengthToRoll is passed as the
            // count of heroic dice. Because discardOneAfterwards is true and notifyEffects is
            // false, effects are notified after the discard, and then RollStrengthDiceResponse
            // runs.
            int timeToSpend = index == 0 ? 1 : 3;
            int strengthToRoll = index == 0 ? 2 : 3;
            SpendTimeToRollDice(timeToSpend, strengthToRoll, DieType.Heroic, true, false, RollStrengthDiceResponse);
        }

        private void RollStrengthDiceResponse()
        {
            // In a peril, strength dice are added only when CurrentPerilOptionDieType has a value
            // equal to Strength; outside a peril this check is skipped.
            bool canRollStrength = true;
            if( IsCurrentChallengePeril() )
            {
                if( !CurrentPerilOptionDieType.HasValueWhere(dt => dt == DieType.Strength) )
                {
                    canRollStrength = false;
                }
            }

            if( canRollStrength )
            {
                if (NumberOfHeroes == 1)
                {
                    // Solo play adds one strength die per odd-valued die in the pool, limited by
                    // the supply. Example: a pool showing 1, 4 and 5 has two odd dice; with only
                    // one strength die in supply, one die is moved and rolled.
                    int numberOfOdds = OwnerHeroCardController.DicePool.FindDiceAtLocation(d => d.CurrentValue.HasValue && d.CurrentValue.Value.IsOdd()).Count();
                    List<Die> strengths = FindDiceInGeneralSupply(d => d.IsStrength()).Take(numberOfOdds).ToList();
                    // The guard skips the move and roll when the supply has no strength dice.
                    if (strengths.Count() > 0)
                    {
                        MoveDice(strengths, OwnerHeroCardController.DicePool, MoveDieReason.Effect, true);
                        ActivateRollDice(strengths, RollDiceReason.HeroicFeat, OwnerHeroCardController, null, true);
                    }
                }
                else
                {
                    // With more heroes, one strength die is added if any pool die shows an even
                    // value.
                    if (OwnerHeroCardController.DicePool.FindDiceAtLocation(d => d.CurrentValue.HasValue && d.CurrentValue.Value.IsEven()).Count() > 0)
                    {
                        List<Die> strengths = FindDiceInGeneralSupply(d => d.IsStrength()).Take(1).ToList();
                        MoveDice(strengths, OwnerHeroCardController.DicePool, MoveDieReason.Effect, true);
                        ActivateRollDice(strengths, RollDiceReason.HeroicFeat, OwnerHeroCardController, null, true);
                    }
                }
            }
        }

        /// <summary>
        /// Replays the feat from a recorded flow. If the child step is a roll, it re-applies that
        /// roll and asks for the discard again. Otherwise, for a heroic feat use, it re-applies any
        /// earlier recorded roll, notifies effects and moves on to the strength step.
        /// </summary>
        public override void DoEffect(FlowInfo flowInfo)
        {
            FlowInfo childFlowInfo = flowInfo.ChildFlowInfo;
            if (childFlowInfo != null && childFlowInfo.IsRollDice)
            {
                List<GameAction> allActions = new List<GameAction>();
                allActions.Add(RollDice(childFlowInfo));
                IEnumerable<Die> suggestedSelectedDice;
                // The lowest-valued die is suggested for the discard, the same choice
                // SpendTimeToRollDice offers.
                suggestedSelectedDice = childFlowInfo.Dice.OrderBy(d => d.CurrentValue.Value).Take(1);
                SelectDieToDiscard(childFlowInfo.Dice, allActions, suggestedSelectedDice, RollStrengthDiceResponse);
            }
            else
            {
                if (flowInfo.IsUseHeroicFeat)
                {
                    List<GameAction> allActions = new List<GameAction>();
                    FlowInfo childFlowInfoWithRollDice;
                    childFlowInfoWithRollDice = flowInfo.PreviousChildFlowInfo.Where(fi => fi.IsRollDice).FirstOrDefault();
                    if (childFlowInfoWithRollDice != null)
                    {
                        allActions.Add(RollDice(childFlowInfoWithRollDice));
                    }
                    NotifyEffectsResponse(allActions, RollStrengthDiceResponse);
                }
            }
        }

        /// <summary>
        /// For the feat's own activation, it returns true when fewer than two heroic or fewer than
        /// one strength die are available. For choice 1 it returns true when exactly two heroic or
        /// exactly one strength die remain. Example: with three heroic and one strength die
        /// available, the activation is allowed but choice 1 is limited.
        /// </summary>
        public override bool IsEffectLimitedByAvailableDice(Activation activation, int? choiceIndex = null)
        {
            if (IsHeroicFeatActivation(activation, a => a.HeroicFeatController == this))
            {
                if (FindAvailableDice(d => d.IsHeroic()).Count() < 2 || FindAvailableDice(d => d.IsStrength()).Count() < 1)
                {
                    return true;
                }
            }
            else
            {
                if (IsSelectEffectActivation(activation, a => a.SourceEffectController == this) && choiceIndex.HasValueEqualTo(1) )
                {
                    if (FindAvailableDice(d => d.IsHeroic()).Count() == 2 || FindAvailableDice(d => d.IsStrength()).Count() == 1)
                    {
                        return true;
                    }
                }
            }
            return base.IsEffectLimitedByAvailableDice(activation, choiceIndex);
        }
    }
}
