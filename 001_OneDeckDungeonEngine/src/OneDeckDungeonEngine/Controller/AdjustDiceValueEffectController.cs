/*
 * Changes the current values of dice by a fixed amount, by the value of the first payment die, or
 * by raising each die up to a target value. DoEffect filters the dice in the pools, or the parent
 * effect's dice. It either adjusts them all at once or asks the player to choose through an
 * activation whose callback stores the choice in EffectDice and calls AdjustDiceValues.
 * AfterAction applies the same change to matching dice that were just rolled. AdjustmentToMake is
 * shared mutable state that is recomputed per die in target mode and cleared after dynamic or
 * target use, so each use must set it again.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class AdjustDiceValueEffectController : EffectController
    {
        public Quantity QuantityOfDiceToAdjust { get; private set; }
        public int? AdjustmentToMake { get; private set; }
        public IEnumerable<Model.DieCombo> IfDieCombos { get; private set; }
        public bool HasDynamicAdjustment { get; private set; }
        /// <summary>
        /// When set, each die's adjustment is the target minus its current value, floored at zero.
        /// With a target of 5, a die showing 3 gets +2 and a die showing 6 gets 0 and is left
        /// untouched.
        /// </summary>
        public int? SetToDieValue { get; private set; }
        /// <summary>
        /// When true, GetDiceToAdjust takes the parent controller's EffectDice instead of the dice
        /// passed in.
        /// </summary>
        public bool ParentDice { get; private set; }

        public AdjustDiceValueEffectController(GameController gameController, Effect effect, Quantity quantityOfDiceToAdjust, int? adjustmentToMake
            , IEnumerable<Condition> conditions, IEnumerable<DieCombo> ifDieCombos, Beneficiary beneficiary
            , bool hasDynamicAdjustment, int? setToDieValue, bool diceFromParent)
            : base(gameController, effect, conditions)
        {
            QuantityOfDiceToAdjust = quantityOfDiceToAdjust;
            AdjustmentToMake = adjustmentToMake;
            IfDieCombos = ifDieCombos;
            Beneficiary = beneficiary;
            HasDynamicAdjustment = hasDynamicAdjustment;
            SetToDieValue = setToDieValue;
            ParentDice = diceFromParent;
        }

        /// <summary>
        /// Returns the dice that can be adjusted by this controller.
        /// </summary>
        public IEnumerable<Die> GetDiceToAdjust(IEnumerable<Die> dice)
        {
            // A missing parent only logs an error, and the method falls back to the dice it was
            // given.
            if (ParentDice)
            {
                if (ParentEffectController != null)
                {
                    return ParentEffectController.EffectDice;
                }
                else
                {
                    Log.Error("AdjustDiceValueEffectController.ParentDice is set to true but it has no ParentEffectController!");
                }
            }
            return dice;
        }
        public override bool CanBeEnabledNow()
        {
            // A null AdjustmentToMake compares false here, so without a dynamic adjustment the
            // increase check is skipped.
            if (AdjustmentToMake > 0 || HasDynamicAdjustment)
            {
                if (!GameController.CanDieValuesBeIncreased())
                {
                    return false;
                }
            }
            // Null means no limit applies; zero or less means the beneficiary has no dice left
            // after paying for the skill.
            int? remainingAllowedDice = GetNumberOfDiceRemainingAfterPayingForSkill(Beneficiary.Value);
            if (remainingAllowedDice != null && remainingAllowedDice <= 0)
            {
                return false;
            }
            IEnumerable<Die> dice = GetFilteredDice(DiceInDicePools, IfDieCombos, Beneficiary.Value, BeneficiaryHero);

            // An increase needs some die below 6 and a reduction needs some die above 1. A zero or
            // null amount, as in target or dynamic mode before payment, only needs any filtered
            // die.
            if (AdjustmentToMake > 0)
            {
                return dice.Any((d) => d.CurrentValue.HasValueLessThan(6));
            }
            else if (AdjustmentToMake < 0)
            {
                return dice.Any((d) => d.CurrentValue.HasValueGreaterThan(1));
            }
            return dice.Count() > 0;
        }

        public override void AfterAction(GameAction action)
        {
            int? temp = null;
            // The condition must match with After timing and the action must be a roll; the ref
            // value is not used afterwards.
            if (DoesGameActionMeetCondition(action, ActionTiming.After, ref temp) && IsRollDiceAction(action))
            {
                RollDiceAction rollDiceAction = (RollDiceAction)action;
                IEnumerable<Die> dice = GetFilteredDice(rollDiceAction.DiceBeingRolled, IfDieCombos, Beneficiary.Value, BeneficiaryHero);
                if (dice.Count() > 0)
                {
                    // EffectDice is overwritten so that AdjustDiceValues works on exactly the dice
                    // just rolled.
                    EffectDice = dice;
                    AdjustDiceValues();
                }
            }
        }

        public void AdjustDiceValues()
        {
            foreach (Die d in EffectDice)
            {
                if (SetToDieValue != null && d.CurrentValue != null)
                {
                    // For a target of 4 and a die showing 1, the adjustment is 3.
                    int adjustment = SetToDieValue.Value - d.CurrentValue.Value;
                    AdjustmentToMake = Math.Max(0, adjustment);
                }

                if (AdjustmentToMake != null)
                {
                    // A zero amount, such as a die already at or above its target, makes no call.
                    if (AdjustmentToMake.Value != 0)
                    {
                        AdjustDieValue(d, AdjustmentToMake.Value);
                    }
                }
                else
                {
                    Log.Error("AdjustDiceValuesEffectController.AdjustDiceValues() could not adjust dice because the AdjustmentToMake was null!");
                }
                // Clearing the amount in target mode keeps one die's computed value from carrying
                // over to the next die.
                if (SetToDieValue != null)
                {
                    AdjustmentToMake = null;
                }
            }
            if (HasDynamicAdjustment)
            {
                AdjustmentToMake = null;
            }
        }

        public override void DoEffect()
        {
            // Reductions skip the increase check; a null amount compares false, so it needs
            // CanDieValuesBeIncreased.
            if (AdjustmentToMake < 0 || CanDieValuesBeIncreased())
            {
                //If this effect has a dynamic adjustment value, set the dynamic value appropriately.
                if (HasDynamicAdjustment)
                {
                    // Paying with a 4 gives +4. No payment dice at all gives 0, which
                    // AdjustDiceValues then skips, while an empty payment or a valueless die gives
                    // null, which later logs an error.
                    if (PaymentDice != null)
                    {
                        if (PaymentDice.Count() > 0)
                        {
                            int? adjustment = PaymentDice.First().DieValue;
                            if (adjustment != null)
                            {
                                AdjustmentToMake = adjustment.Value;
                            }
                            else
                            {
                                AdjustmentToMake = null;
                            }
                        }
                        else
                        {
                            AdjustmentToMake = null;
                        }
                    }
                    else
                    {
                        AdjustmentToMake = 0;
                    }
                }

                // The activation calls this later with the player's choice; a null selection
                // leaves every die unchanged.
                Action<AdjustDiceValueActivation> selectDiceResponse = (a) =>
                {
                    if (a.SelectedDice != null)
                    {
                        EffectDice = a.SelectedDice;
                        AdjustDiceValues();
                    }
                };

                IEnumerable<Die> adjustableDice = GetFilteredDice(GetDiceToAdjust(DiceInDicePools), IfDieCombos, Beneficiary.Value, BeneficiaryHero);
                //If the amount to adjust is more than zero, filter to only dice whose current value is not 6, since that value cannot be properly adjusted.
                if (AdjustmentToMake > 0)
                {
                    // In target mode AdjustmentToMake is usually null here, so dice showing 6 stay
                    // in the list.
                    adjustableDice = adjustableDice.Where((d) => !d.IsCurrentValue(6));
                }
                if (adjustableDice.Count() > 0)
                {
                    //Shortcut to finish the effect early when the dice are all of the allowed dice.
                    if (QuantityOfDiceToAdjust.MinimumNumber != null && QuantityOfDiceToAdjust.MinimumNumber.Value >= adjustableDice.Count())
                    {
                        EffectDice = adjustableDice;
                        AdjustDiceValues();
                    }
                    else if (AdjustmentToMake != null || SetToDieValue != null)
                    {
                        // Target mode passes 0 because AdjustDiceValues computes each die's amount
                        // itself. The owners' hero card controllers are deduplicated, and the
                        // reason given is IncreaseDice even for reductions.
                        ActivateAdjustDiceValue(QuantityOfDiceToAdjust, adjustableDice, AdjustmentToMake ?? 0,
                            selectDiceResponse, adjustableDice.Select((d) => FindHeroCardController(d.OwnerHeroCard)).Distinct(), SelectDiceReason.IncreaseDice);
                    }
                    else
                    {
                        Log.Error("AdjustDiceValuesEffectController.DoEffect() could not create an AdjustDiceValueActivation because AdjustmentToMake value was null!");
                    }
                }
                else
                {
                    Log.Warning(Identifier + " could not find any valid dice to select for adjustment.");
                }
            }
        }

        //This version of AdjustDiceValue specifies to adjust only the dice chosen by the player, because the AdjustmentToMake always applies to all of the dice in the effect.
        public void AdjustDiceValues(IEnumerable<Die> diceToAdjust)
        {
            // Unlike the parameterless version, this applies one fixed amount to every die given
            // and ignores SetToDieValue. It also calls AdjustDieValue even when the amount is
            // zero, and it clears only a dynamic amount.
            if (AdjustmentToMake != null)
            {
                diceToAdjust.ForEach((d) =>
                {
                    AdjustDieValue(d, AdjustmentToMake.Value);
                });
                if (HasDynamicAdjustment)
                {
                    AdjustmentToMake = null;
                }
            }
            else
            {
                Log.Error("AdjustDiceValuesEffectController.AdjustDiceValues() could not adjust dice because the AdjustmentToMake was null!");
            }
        }

        public override string ToOutputString()
        {
            // Only an exact quantity with a positive amount yields the fixed token; null or
            // negative amounts fall through to the base text.
            if (QuantityOfDiceToAdjust.IsExactly)
            {
                if (AdjustmentToMake > 0)
                {
                    //Special case because of the consistency of the card.
                    return "{Plus1}";
                }
            }
            return base.ToOutputString();
        }
    }
}
