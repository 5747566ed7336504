/*
 * Rerolls dice in the heroes' dice pools, filtered by die combos and a beneficiary. Once
 * GameController confirms that rerolling is allowed, DoEffect takes one of three paths: it lets a
 * player choose a die type, lets a player choose a current die value, or rerolls directly from the
 * configured combos. The two choice paths briefly replace RerollableDieCombos with a single-type
 * or single-value combo and then set it to null. For each hero that owns eligible dice,
 * SelectAndRerollDice either rolls all of them or asks that hero to select some according to
 * Quantity. The roll-dice flow that comes back is handed to GameController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class RerollDiceEffectController : EffectController
    {
        /// <summary>
        /// The filter passed to GetFilteredDice. The choice paths in DoEffect overwrite it with a
        /// single combo and reset it to null afterwards.
        /// </summary>
        public IEnumerable<DieCombo> RerollableDieCombos { get; private set; }
        public Quantity Quantity { get; private set; }
        public bool SelectDieType { get; private set; }
        public IEnumerable<DieCombo> IfDieCombosInDicePool { get; private set; }
        public bool PickDieValue { get; private set; }

        /// <summary>
        /// With more than one hero, the beneficiary is chosen automatically only when exactly one
        /// hero holds dice that pass the filter. If two heroes qualify, or none do, the base rule
        /// applies.
        /// </summary>
        public override HeroCardController AutomaticBeneficiaryHero
        {
            get
            {
                if (NumberOfHeroes > 1)
                {
                    IEnumerable<HeroCardController> canBenefitHeroes = HeroCardControllers.Where(hcc => GetFilteredDice(hcc.DicePool.Dice, RerollableDieCombos, Beneficiary.Value, hcc).Count() > 0);
                    if (canBenefitHeroes.Count() == 1)
                    {
                        return canBenefitHeroes.First();
                    }
                }
                return base.AutomaticBeneficiaryHero;
            }
        }

        /// <summary>
        /// The factory passes the definition's ifDieCombos in as the reroll filter.
        /// </summary>
        public RerollDiceEffectController(GameController gameController, Effect effect, IEnumerable<DieCombo> ifDieCombos, Quantity quantityOfDice, Beneficiary beneficiary, bool selectDieType, IEnumerable<DieCombo> ifDieCombosInDicePool, bool pickValue)
            : base(gameController, effect)
        {
            RerollableDieCombos = ifDieCombos;
            Quantity = quantityOfDice;
            Beneficiary = beneficiary;
            SelectDieType = selectDieType;
            IfDieCombosInDicePool = ifDieCombosInDicePool;
            PickDieValue = pickValue;
        }

        /// <summary>
        /// The effect is usable only if rerolls are allowed right now, the owner's pool meets any
        /// IfDieCombosInDicePool requirement, and at least one die passes the filter.
        /// </summary>
        public override bool CanBeEnabledNow()
        {
            if (!GameController.CanDiceBeRerolled())
            {
                return false;
            }

            // This requirement checks only the owning hero's pool, not the beneficiary's pool.
            if (IfDieCombosInDicePool != null)
            {
                if (OwnerHeroCardController.DicePool.Dice
                                          .Where(d => IfDieCombosInDicePool.Any(dc => dc.DoesMatchDie(d)))
                                          .Count() == 0)
                {
                    return false;
                }
            }

            return GetFilteredDice(DiceInDicePools, RerollableDieCombos, Beneficiary.Value, BeneficiaryHero).Count() > 0;
        }

        public override void DoEffect()
        {
            if (CanDiceBeRerolled())
            {
                if (SelectDieType)
                {
                    // The choice starts as every die type in any pool and is narrowed to the
                    // beneficiary hero's pool when one is set.
                    IEnumerable<DieType> dieTypesToChooseFrom = DiceInDicePools.Select(d => d.DieType).Distinct();
                    if (BeneficiaryHero != null)
                    {
                        dieTypesToChooseFrom = BeneficiaryHero.DicePool.Dice.Select(d => d.DieType).Distinct();
                    }

                    // The selected type becomes the filter, and the callback then runs the normal
                    // select-and-reroll step.
                    ActivateSelectDieType(dieTypesToChooseFrom, (SelectDieTypeActivation a) => SetDieCombosThenSelectAndRerollDice(a.SelectedDieType.Value), DecisionMakers, SelectDieTypeReason.RerollDice, OwnerHeroCardController);
                    return;
                }
                else if (PickDieValue)
                {
                    IEnumerable<int> dieValuesToChooseFrom = DiceInDicePools.Where(d => d.HasCurrentValue)
                                                                            .Select(d => d.CurrentValue.Value)
                                                                            .Distinct();
                    if (BeneficiaryHero != null)
                    {
                        dieValuesToChooseFrom = BeneficiaryHero.DicePool.Dice.Where(d => d.HasCurrentValue)
                                                                             .Select(d => d.CurrentValue.Value)
                                                                             .Distinct();
                    }
                    // Two or more distinct values lead to a prompt, exactly one is used directly,
                    // and none means that nothing happens.
                    if(dieValuesToChooseFrom.Count() > 1)
                    {
                        ActivateSelectNumber(dieValuesToChooseFrom, (SelectNumberActivation a) => SetDieCombosThenSelectAndRerollDice(a.SelectedNumber.Value), DecisionMakers, SelectNumberReason.DieValueToReroll);
                        return;
                    }
                    else if(dieValuesToChooseFrom.Count() == 1)
                    {
                        SetDieCombosThenSelectAndRerollDice(dieValuesToChooseFrom.First());
                        return;
                    }
                }
                else
                {
                    SelectAndRerollDice();
                }
            }
        }

        private void SetDieCombosThenSelectAndRerollDice(DieType dieType)
        {
            RerollableDieCombos = new DieCombo[] { new DieCombo(dieType, null) };
            SelectAndRerollDice();
            RerollableDieCombos = null;
        }

        /// <summary>
        /// A null selection is ignored, so no dice are rerolled.
        /// </summary>
        private void SetDieCombosThenSelectAndRerollDice(int? dieValue)
        {
            if (dieValue != null)
            {
                RerollableDieCombos = new DieCombo[] { new DieCombo(null, dieValue.Value) };
                SelectAndRerollDice();
                RerollableDieCombos = null;
            }
        }

        private void SelectAndRerollDice()
        {
            IEnumerable<Die> rerollableDice = GetRerollableDice();
            if (rerollableDice.Count() > 0)
            {
                // Each distinct owning hero is handled separately, so every hero selects only
                // among their own eligible dice.
                IEnumerable<HeroCardController> heroesWithRerollableDice = rerollableDice.Select(d => FindHeroCardController(d.OwnerHeroCard)).Distinct();

                foreach (HeroCardController hero in heroesWithRerollableDice)
                {
                    IEnumerable<Die> rerollableDiceOfHero = rerollableDice.Where(d => hero.IsDieOwner(d));

                    // All eligible dice are rolled without a prompt when Quantity is "all" or the
                    // hero's count is within the minimum. For example, with a minimum of 2 and 2
                    // eligible dice, both are rerolled at once.
                    if (Quantity.IsAll || (Quantity.MinimumNumber.HasValue && rerollableDiceOfHero.Count() <= Quantity.MinimumNumber.Value))
                    {
                        ActivateRollDice(rerollableDiceOfHero, RollDiceReason.RerollDice, hero);
                    }
                    else
                    {
                        IEnumerable<Die> automaticallyRerollableDice = null;
                        // When every eligible die shows 1 and the maximum allows all of them, they
                        // are suggested as the selection. For example, a maximum of 3 with two 1s
                        // suggests both.
                        if (rerollableDiceOfHero.All(d => d.IsCurrentValue(1)) && (Quantity.MaximumNumber == null || Quantity.MaximumNumber >= rerollableDiceOfHero.Count()))
                        {
                            automaticallyRerollableDice = rerollableDiceOfHero.ToList();
                        }
                        // The callback rolls the chosen dice on behalf of the first decision
                        // maker, which is that hero.
                        ActivateSelectDice(rerollableDiceOfHero, Quantity, (SelectDiceActivation a) => ActivateRollDice(a.SelectedDice, RollDiceReason.RerollDice, a.DecisionMakers.First()), hero.ToEnumerable(), SelectDiceReason.RerollDice, suggestedSelection: automaticallyRerollableDice);
                    }
                }
            }
        }

        IEnumerable<Die> GetRerollableDice()
        {
            return GetFilteredDice(DiceInDicePools, RerollableDieCombos, Beneficiary.Value, BeneficiaryHero);
        }

        /// <summary>
        /// This only responds to roll-dice flows raised by this same effect; all others are
        /// ignored.
        /// </summary>
        public override void DoEffect(FlowInfo flowInfo)
        {
            if (flowInfo.IsRollDice && flowInfo.Source == Effect)
            {
                GameController.RollDice(flowInfo);
            }
        }

        public override string ToOutputString()
        {
            // For exact or up-to quantities the output has one "{Reroll}" per die; for example,
            // "up to 2" gives "{Reroll}{Reroll}". This relies on MaximumNumber being set for those
            // kinds.
            if (Quantity.IsExactly || Quantity.IsUpTo)
            {
                string value = "";

                for (int i = 0; i < Quantity.MaximumNumber.Value; i++)
                {
                    value += "{Reroll}";
                }

                return value;
            }
            return base.ToOutputString();
        }
    }
}
