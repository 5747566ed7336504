/*
 * Changes dice in a hero's pool in one of two ways: it gives them a fixed new value, or it swaps
 * each one for a die from the general supply that fits the target combos, keeping the old value.
 * DoEffect picks the hero, and ChangeTheDice gathers the matching dice. SelectAndChangeDice either
 * changes them at once or asks for a selection, and ChangeDice applies the change. The hero is
 * kept in _changingHero for later callbacks. The changed dice end up in EffectDice.
 */
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ChangeDiceEffectController : EffectController
    {
        public Quantity Quantity { get; private set; }

        /// <summary>
        /// Combos a die must match to be changed. When this is null, GetMatchingDiceToChange takes
        /// every die in the pool, and DoEffect does nothing.
        /// </summary>
        public IEnumerable<DieCombo> FromDieCombos { get; private set; }

        /// <summary>
        /// A single combo with a value and no type makes each die keep its place and take that
        /// value. Any other target makes each die be replaced by a die from the general supply that
        /// matches a combo.
        /// </summary>
        public IEnumerable<DieCombo> ToDieCombos { get; private set; }

        /// <summary>
        /// When set, the changed dice are marked to be spent on a skill, and CanBeEnabledNow
        /// requires a fitting skill on the owner.
        /// </summary>
        public bool MustUseOnSkill { get; private set; }

        public bool PickFromDieValue { get; private set; }

        public bool ExcludeParentDice => Effect.EffectDefinition.ExcludeParentDice;

        /// <summary>
        /// The hero whose pool receives replacement dice. It is set in ChangeTheDice because the
        /// hero may come from a selection callback.
        /// </summary>
        private HeroCardController _changingHero;

        public ChangeDiceEffectController(GameController gameController, Effect effect, Quantity quantity, IEnumerable<DieCombo> fromDieCombos, IEnumerable<DieCombo> toDieCombos, bool mustSpendOnSkill, bool pickFromDieValue) : base(gameController, effect)
        {
            Quantity = quantity;
            FromDieCombos = fromDieCombos;
            ToDieCombos = toDieCombos;
            MustUseOnSkill = mustSpendOnSkill;
            PickFromDieValue = pickFromDieValue;

            // An empty list becomes one combo with neither type nor value, so it is not treated
            // like null.
            if (FromDieCombos != null)
            {
                if (FromDieCombos.Count() == 0)
                {
                    FromDieCombos = new DieCombo[] { new DieCombo(null, null) };
                }
            }
        }

        /// <summary>
        /// Reports whether any die could be changed now. It checks the owner, or, with no owner,
        /// the single hero or every hero.
        /// </summary>
        public override bool CanBeEnabledNow()
        {
            if (MustUseOnSkill)
            {
                IEnumerable<DieType> dieTypes = null;

                // Types come from typed target combos first, otherwise from the source combos.
                // With a null source list no type is known, so the effect is disabled. For
                // example, a Heroic target needs a skill whose cost die type is Heroic.
                if (ToDieCombos.Any(dc => dc.DieType.HasValue))
                {
                    dieTypes = ToDieCombos.Where(dc => dc.DieType.HasValue).Select(dc => dc.DieType.Value);
                }
                else if (FromDieCombos != null)
                {
                    dieTypes = FromDieCombos.Where(dc => dc.DieType.HasValue).Select(dc => dc.DieType.Value);
                }

                if (dieTypes != null)
                {
                    if (OwnerHeroCardController != null && !OwnerHeroCardController.SkillControllers.Any(sc => sc.CostDieType.HasValue && dieTypes.Contains(sc.CostDieType.Value)))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            HeroCardController[] heroCardControllers = new HeroCardController[] { OwnerHeroCardController };

            if (OwnerHeroCardController == null)
            {
                if (NumberOfHeroes == 1)
                {
                    heroCardControllers = new HeroCardController[] { OnePlayerHero };
                }
                else
                {
                    heroCardControllers = HeroCardControllers.ToArray();
                }
            }

            return GetMatchingDiceToChange(heroCardControllers).Count() > 0;
        }

        /// <summary>
        /// Without an owner in a multi-hero game, the players pick a hero and the change runs in
        /// the callback. heroToUse stays null there, so the call below is skipped.
        /// </summary>
        public override void DoEffect()
        {
            if (FromDieCombos != null)
            {
                HeroCardController heroToUse = OwnerHeroCardController;

                if (heroToUse == null)
                {
                    if (NumberOfHeroes == 1)
                    {
                        heroToUse = OnePlayerHero;
                    }
                    else
                    {
                        ActivateSelectCard(HeroCardControllersAsCardControllers, SelectCardsReason.HeroToRollDice, delegate (SelectCardActivation a)
                        {
                            ChangeTheDice(a.SelectedCard.ToHero());
                        });
                    }
                }

                if (heroToUse != null)
                {
                    ChangeTheDice(heroToUse);
                }
            }
        }

        /// <summary>
        /// Records the hero first, so that ChangeDice, reached later through a number or dice
        /// selection callback, moves replacement dice into this hero's pool.
        /// </summary>
        protected void ChangeTheDice(HeroCardController hero)
        {
            _changingHero = hero;
            IEnumerable<Die> fromDice = GetMatchingDiceToChange(hero.ToEnumerable());

            if (PickFromDieValue)
            {
                int[] numbers = { 1, 2, 3, 4, 5, 6 };

                ActivateSelectNumber(numbers, delegate (SelectNumberActivation a) { SelectedFromDieValueResponse(a, fromDice); }, DecisionMakers, SelectNumberReason.DieValue);
                return;
            }

            SelectAndChangeDice(fromDice, ToDieCombos, Quantity, MustUseOnSkill);
        }

        /// <summary>
        /// With ExcludeParentDice, the dice the parent effect changed (its EffectDice) are removed,
        /// so a follow-up effect cannot pick them again.
        /// </summary>
        private IEnumerable<Die> GetMatchingDiceToChange(IEnumerable<HeroCardController> heroes)
        {
            List<Die> dice = new List<Die>();

            foreach (HeroCardController hero in heroes)
            {
                if (FromDieCombos != null)
                {
                    dice.AddRange(hero.DicePool.FindDiceAtLocation(d => this.FromDieCombos.Any(dc => dc.DoesMatchDie(d))));
                }
                else
                {
                    dice.AddRange(hero.DicePool.Dice);
                }
            }

            if (ExcludeParentDice && ParentEffectController != null && ParentEffectController.EffectDice != null)
            {
                dice = dice.Where(d => !ParentEffectController.EffectDice.Contains(d)).ToList();
            }

            return dice;
        }

        /// <summary>
        /// Keeps only dice showing the chosen number. For example, choosing 3 from dice showing 3,
        /// 5 and 3 leaves the two 3s.
        /// </summary>
        protected void SelectedFromDieValueResponse(SelectNumberActivation activation, IEnumerable<Die> filteredDice)
        {
            var selectedNumber = activation.SelectedNumber;
            filteredDice = filteredDice.Where(d => d.IsCurrentValue(selectedNumber));

            SelectAndChangeDice(filteredDice, ToDieCombos, Quantity, MustUseOnSkill);
        }

        /// <summary>
        /// Does nothing when there are no candidates, when the quantity is null, or when the
        /// quantity is all.
        /// </summary>
        protected void SelectAndChangeDice(IEnumerable<Die> allowableDiceToChange, IEnumerable<DieCombo> toDieCombos, Quantity quantity, bool mustSpendOnSkill = false)
        {
            if (allowableDiceToChange.Count() > 0 && quantity != null && !quantity.IsAll)
            {
                // Exactly N with no more than N candidates leaves no choice. For example, exactly
                // 2 with two candidates changes both without asking.
                if (quantity.IsExactly && allowableDiceToChange.Count() <= quantity.MaximumNumber.Value)
                {
                    ChangeDiceResponse(allowableDiceToChange, mustSpendOnSkill);
                    return;
                }

                // A lone candidate is changed directly, except for any or up-to quantities, which
                // still go to a selection.
                if (allowableDiceToChange.Count() == 1 && !quantity.IsAny && !quantity.IsUpTo)
                {
                    ChangeDiceResponse(allowableDiceToChange, mustSpendOnSkill);
                    return;
                }

                IEnumerable<Die> validSelection = null;

                if (ToDieCombos.Count() == 1)
                {
                    if (!ToDieCombos.Any(d => d.DieType.HasValue))
                    {
                        // Value-only target: dice showing less than the target qualify. For
                        // example, target 6 with dice showing 2, 4 and 6 and up to 2 gives 2 and
                        // 4.
                        if (ToDieCombos.All(d => d.DieValue.HasValue))
                        {
                            var toValue = ToDieCombos.First().DieValue.Value;
                            var validChoices = allowableDiceToChange.Where(d => d.HasCurrentValue && d.CurrentValue.Value < toValue);

                            if (Quantity.MaximumNumber.HasValue && validChoices.Count() <= Quantity.MaximumNumber.Value)
                            {
                                validSelection = validChoices;
                            }
                            else if (Quantity.IsAny)
                            {
                                validSelection = validChoices;
                            }
                        }
                    }
                    else
                    {
                        // Heroic target: non-heroic matching dice qualify if they fit the maximum,
                        // or there is no maximum, and the supply holds at least as many heroic
                        // dice. Three such dice with two heroic dice in supply give no
                        // validSelection.
                        if (!ToDieCombos.Any(d => d.DieValue.HasValue) && ToDieCombos.First().DieType.Value == DieType.Heroic)
                        {
                            var nonHeroicDiceToChange = allowableDiceToChange.Where(d => FromDieCombos.Any(dc => dc.DoesMatchDie(d)) && d.DieType != DieType.Heroic);
                            var availableHeroicDice = GeneralSupply.FindHeroicDice();

                            if ((!Quantity.MaximumNumber.HasValue || nonHeroicDiceToChange.Count() <= Quantity.MaximumNumber.Value) && nonHeroicDiceToChange.Count() <= availableHeroicDice.Count())
                            {
                                validSelection = nonHeroicDiceToChange;
                            }
                        }
                    }
                }

                // Every candidate is offered. validSelection, which is still null unless a case
                // above set it, goes along as the last argument.
                ActivateSelectDice(allowableDiceToChange, quantity, delegate (SelectDiceActivation a)
                {
                    ChangeDiceResponse(a.SelectedDice, mustSpendOnSkill);
                }, DecisionMakers, SelectDiceReason.ChangeDice, true, validSelection);
            }
        }

        public override bool CanBeActivatedNow()
        {
            return IsCurrentState(StateType.UseSkillsPlaceDice);
        }

        /// <summary>
        /// ChangeDice replaces EffectDice with the new dice when it swaps, so the skill marking
        /// below lands on the dice now in the pool.
        /// </summary>
        private void ChangeDiceResponse(IEnumerable<Die> diceToChange, bool useImmediatelyOnSkill = false)
        {
            EffectDice = diceToChange;
            ChangeDice(EffectDice, ToDieCombos);

            if (MustUseOnSkill)
            {
                EffectDice.ForEach(d => SetDieMustSpendOnSkill(d, true));
            }
        }

        /// <summary>
        /// Iterates a copy so that moving dice between pools does not disturb the enumeration.
        /// </summary>
        protected void ChangeDice(IEnumerable<Die> diceToChange, IEnumerable<DieCombo> toDieCombos)
        {
            var diceList = new List<Die>();

            foreach (Die die in diceToChange.ToList())
            {
                int? newDieValue = null;

                if (IsChangingValueOfExistingDie(die, ref newDieValue))
                {
                    SetDieValue(die, newDieValue);
                    continue;
                }

                // With no matching die left in the general supply, this die is left unchanged.
                var matchingHeroicDie = GeneralSupply.FindDieAtLocation(d => ToDieCombos.Any(dc => dc.DoesMatchDie(d)));

                if (matchingHeroicDie != null)
                {
                    diceList.Add(matchingHeroicDie);
                    EffectDice = diceList; // this keeps track of it
                }
                else
                {
                    continue;
                }

                // The old value carries over. For example, a die showing 5 goes back to the
                // supply, and its replacement shows 5 in the recorded hero's pool, or in the
                // owner's pool when no hero was recorded.
                var value = die.CurrentValue.Value;
                MoveDie(die, GeneralSupply, MoveDieReason.ReturningToGeneralSupply);
                SetDieValue(matchingHeroicDie, value);
                MoveDie(matchingHeroicDie, (_changingHero ?? OwnerHeroCardController).DicePool, MoveDieReason.ChangingDie);
            }
        }

        /// <summary>
        /// True only for exactly one target combo with a value but no type. The value is passed out
        /// through newDieValue.
        /// </summary>
        private bool IsChangingValueOfExistingDie(Die die, ref int? newDieValue)
        {
            if (ToDieCombos.Count() == 1)
            {
                var toDieCombo = ToDieCombos.First();

                if (!toDieCombo.DieType.HasValue)
                {
                    if (toDieCombo.DieValue.HasValue)
                    {
                        newDieValue = toDieCombo.DieValue.Value;
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
