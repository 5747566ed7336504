/*
 * Moves dice from the general supply into a hero's dice pool and rolls them as an effect. A fixed
 * quantity goes through FinishRollingDice, which takes one die per listed type and falls back to
 * discarding dice when the supply runs short. A dynamic quantity is sized from the magic and
 * heroic payment dice. The player then picks each die, strength or agility, for self or partner,
 * one SelectEffect at a time, until the last pick triggers the roll. Dice about to be rolled are
 * saved per hero in effect properties, so DoEffect(FlowInfo) can recognise this effect's roll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class RollDiceEffectController : EffectController
    {
        /// <summary>
        /// Suffix joined to a hero's Identifier, so each hero gets its own pair of stored
        /// properties for saved dice.
        /// </summary>
        private const string HeroDiceKey = @"HeroDice";

        public IEnumerable<DieType> DieTypesToRoll { get; private set; }

        public Quantity QuantityOfDice { get; private set; }

        /// <summary>
        /// A null quantity defaults to exactly one die per listed type: types Strength and Magic
        /// give Exactly, with minimum and maximum 2. The base receives null as its third argument,
        /// and Beneficiary is set here instead.
        /// </summary>
        public RollDiceEffectController(GameController gameController, Model.Effect effect, IEnumerable<DieType> dieTypesToRoll, Quantity quantityOfDice, Beneficiary beneficiary)
            : base(gameController, effect, null)
        {
            DieTypesToRoll = dieTypesToRoll;
            QuantityOfDice = quantityOfDice;
            Beneficiary = beneficiary;

            if (QuantityOfDice == null)
            {
                var numberOfDice = DieTypesToRoll.Count();
                QuantityOfDice = new Quantity(NumberType.Exactly, numberOfDice, numberOfDice);
            }
            if (DieTypesToRoll == null || DieTypesToRoll.Count() < 1)
                Log.Warning("RollDiceEffectController has no DieTypes to roll: " + this.Identifier);
        }

        /// <summary>
        /// Allowed only while the game is in the UseSkillsPlaceDice state.
        /// </summary>
        public override bool CanBeActivatedNow()
        {
            return IsCurrentState(StateType.UseSkillsPlaceDice);
        }

        /// <summary>
        /// During a peril challenge with a known die type, the effect is disabled only if it rolls
        /// neither Heroic nor that type. With an Agility peril, Strength alone gives false, while
        /// Strength plus Agility gives true; IsEffectLimitedByPeril then reports that case as
        /// limited.
        /// </summary>
        public override bool CanBeEnabledNow()
        {
            if (IsCurrentChallengePeril())
                if (CurrentPerilOptionDieType != null)
                    if (!DieTypesToRoll.Any(dt => dt == DieType.Heroic) && DieTypesToRoll.All(dt => CurrentPerilOptionDieType.Value != dt))
                        return false;

            return true;
        }

        /// <summary>
        /// With no owning hero and several heroes, hero stays null here and rolling starts from the
        /// card-selection callback instead. StartRollingDice therefore runs once on either path.
        /// </summary>
        public override void DoEffect()
        {
            // Choose a beneficiary
            var hero = OwnerHeroCardController;
            if (hero == null)
            {
                if (NumberOfHeroes == 1)
                    hero = OnePlayerHero;
                else
                    ActivateSelectCard(HeroCardControllersAsCardControllers, SelectCardsReason.HeroToRollDice, a => StartRollingDice(a.SelectedCard.ToHero()));
            }
            if (hero != null)
                StartRollingDice(hero);
        }

        protected void StartRollingDice(HeroCardController hero)
        {
            // If the number of dice to roll is based on a payment made with some dice, retrieve that payment now and adjust the maximum number accordingly
            if (QuantityOfDice != null && QuantityOfDice.NumberType == NumberType.Dynamic)
            {
                // With a dynamic quantity but no payment dice, nothing is moved or rolled.
                if (PaymentDice != null)
                {
                    // Only magic and heroic payment dice that have both a type and a value count.
                    // Paying Magic 3, Heroic 2 and Strength 4 gives 5.
                    int sumMagicAndHeroic = (from dc in PaymentDice
                                             where dc.DieType != null && dc.DieValue != null && (dc.DieType == DieType.Magic || dc.DieType == DieType.Heroic)
                                             select dc.DieValue.Value).Sum();

                    QuantityOfDice.GiveDynamicValue(sumMagicAndHeroic);

                    // The maximum after GiveDynamicValue sets how many single-die picks follow;
                    // picks are counted from 1.
                    if (DieTypesToRoll.Count() > 0 && QuantityOfDice.MaximumNumber.HasValueGreaterThan(0))
                    {
                        int numberOfDiceToRoll = QuantityOfDice.MaximumNumber.Value;

                        GenerateSelectEffectActivations(1, numberOfDiceToRoll);
                    }
                }
            }
            else
                FinishRollingDice(hero);
        }

        /// <summary>
        /// Builds up to four numbered choices for one pick: roll strength or agility for the owner,
        /// plus the same two for the partner when hero is null here, which SelfOrPartner forces. A
        /// choice appears only if a die of that type can be found. A lone choice for a non-null
        /// hero is applied without asking; otherwise the list goes to the one-player hero. With no
        /// choices the chain stops and nothing is rolled.
        /// </summary>
        private void GenerateSelectEffectActivations(int currentDieIndex, int numberOfDiceToRoll)
        {
            HeroCardController hero = OwnerHeroCardController;

            if (Beneficiary == Engine.Beneficiary.SelfOrPartner)
                hero = null;

            var effects = new List<EffectChoice>();
            var self = OwnerHeroCardController;

            bool canRollStrength = FindAvailableDice(d => d.IsStrength()).Count() > 0;
            bool canRollAgility = FindAvailableDice(d => d.IsAgility()).Count() > 0;

            HeroCardController partner = FindPartner(OwnerHeroCardController);
            // i gives each choice its position in the order added.
            int i = 0;

            if (canRollStrength)
                effects.Add(new EffectChoice("{RollStrength}", () => MoveDieAndRollIfFinished(DieType.Strength, self, currentDieIndex, numberOfDiceToRoll), i++));
            if (canRollAgility)
                effects.Add(new EffectChoice("{RollAgility}", () => MoveDieAndRollIfFinished(DieType.Agility, self, currentDieIndex, numberOfDiceToRoll), i++));

            if (hero == null)
            {
                if (canRollStrength)
                    effects.Add(new EffectChoice("{PartnerRollStrength}", () => MoveDieAndRollIfFinished(DieType.Strength, partner, currentDieIndex, numberOfDiceToRoll), i++));
                if (canRollAgility)
                    effects.Add(new EffectChoice("{PartnerRollAgility}", () => MoveDieAndRollIfFinished(DieType.Agility, partner, currentDieIndex, numberOfDiceToRoll), i++));
            }

            if (effects.Count() > 0)
            {
                if (effects.Count() == 1 && hero != null)
                {
                    // With a single choice only one of the two flags is set, so this picks the
                    // type that choice would have rolled.
                    var dieType = canRollStrength ? DieType.Strength : DieType.Agility;
                    MoveDieAndRollIfFinished(dieType, hero, currentDieIndex, numberOfDiceToRoll);
                }
                else
                    ActivateSelectEffect(this, effects, OnePlayerHero.ToEnumerable());
            }
        }

        /// <summary>
        /// Looks for a die of the type, allowing a discard if the supply has none. A die found
        /// outside the general supply is discarded before it is moved. A null die is tolerated and
        /// still advances the pick count.
        /// </summary>
        private void MoveDieAndRollIfFinished(DieType dieType, HeroCardController hero, int currentDieIndex, int numberOfDiceToRoll)
        {
            Action<Die> returnAction = d =>
                {
                    if (d != null && !d.OwnerLocation.IsGeneralSupply)
                        DiscardDice(d.ToEnumerable());
                    this.MoveDieAndRollIfFinished(d, hero, currentDieIndex, numberOfDiceToRoll);
                };

            FindDieInGeneralSupplyAllowDiscardIfNotFound(dieType, returnAction);
        }

        /// <summary>
        /// Moves this pick's die into the chosen hero's pool, then either asks for the next pick or
        /// rolls on the last one. With 3 picks, indexes 1 and 2 lead to new choices and index 3
        /// rolls.
        /// </summary>
        protected void MoveDieAndRollIfFinished(Die die, HeroCardController hero, int currentDieIndex, int numberOfDiceToRoll)
        {
            if (hero == null)
            {
                Log.Warning("RollDiceEffectController.MoveDieAndRollIfFinished() was called but the beneficiary hero was null. Assuming it is the skill user.");
                hero = OwnerHeroCardController;
            }
            if (die != null)
            {
                MoveDice(new Die[] { die }, hero.DicePool, MoveDieReason.Effect, true);
            }

            // Once all of the dice are in the hero's dice pool, we can start rolling them
            if (currentDieIndex == numberOfDiceToRoll)
            {
                // Every hero's pool is checked because partner picks put dice in the partner's
                // pool. Only dice without a current value are rolled, and they are saved first so
                // DoEffect(FlowInfo) can compare them with the roll.
                foreach (HeroCardController hcc in this.HeroCardControllers)
                {
                    IEnumerable<Die> diceToRoll = hcc.DicePool.Dice.Where(d => !d.HasCurrentValue);
                    if (diceToRoll.Count() > 0)
                    {
                        SaveHeroDice(hcc, diceToRoll);
                        ActivateRollDice(diceToRoll, RollDiceReason.Effect, hcc);
                    }
                }
            }

            // Otherwise, advance the current die and generate a new SelectEffect event.
            else if (currentDieIndex < numberOfDiceToRoll)
                GenerateSelectEffectActivations(currentDieIndex + 1, numberOfDiceToRoll);
        }

        public override void AfterRollDiceAction(RollDiceAction action)
        {
            // Keeps the dice just rolled as this effect's dice for later steps.
            EffectDice = action.DiceBeingRolled;
        }
        private void FinishRollingDice(HeroCardController hero)
        {
            // If this method is running, the effect will definetly be roll dice.
            List<Die> dice = new List<Die>();

            // A missing maximum counts as unbounded; a maximum of zero or less goes to the warning
            // instead.
            if (!QuantityOfDice.MaximumNumber.HasValue || QuantityOfDice.MaximumNumber.HasValueGreaterThan(0))
            {
                // Pick from the general supply
                if (QuantityOfDice.IsExactly && QuantityOfDice.MaximumNumber.HasValueEqualTo(DieTypesToRoll.Count()))
                    foreach (var dieType in DieTypesToRoll)
                    {
                        var die = GeneralSupply.FindDieAtLocation(d => !dice.Contains(d) && d.IsDieType(dieType));
                        if (die != null)
                            dice.Add(die);
                    }

                // If the general supply did not have enough dice for the player to roll, we must check if one of their skills can discard them
                if (dice.Count() < DieTypesToRoll.Count())
                {
                    IEnumerable<Die> toDiscard = FindDiscardableDice(d => DieTypesToRoll.Any(dt => d.IsDieType(dt)));

                    // The number of dice the player needs to roll
                    var numberOfRemainingDiceToRoll = DieTypesToRoll.Count() - dice.Count();

                    DiscardDiceThenDoAction(toDiscard, d => MoveAndRollDice(d.Union(dice), RollDiceReason.Effect, hero.DicePool, hero, ShouldNotifyEffects()), 0, numberOfRemainingDiceToRoll);
                    return;
                }
                // During a peril challenge, dice other than heroic or the peril's type are dropped
                // from the roll.
                if (IsCurrentChallengePeril())
                {
                    if (CurrentPerilOptionDieType != null)
                        dice = dice.Where(d => d.DieType == DieType.Heroic || d.DieType == CurrentPerilOptionDieType.Value).ToList();
                }

                // We can roll a die if we have some dice in dice
                if (dice.Count() > 0)
                    MoveAndRollDice(dice, RollDiceReason.Effect, hero.DicePool, hero, ShouldNotifyEffects());
                // We can't roll dice if we don't have dice to roll.
            }
            else
                Log.Warning("RollDiceEffectController's QuantityOfDice.MaximumValue is less than or equal to 0, so no dice are rolled.");

        }

        /// <summary>
        /// Returns true for all effects that do not discard dice,
        /// and when discarding dice, returns false for only the child effect,
        /// and true for the rest.
        /// </summary>
        protected bool ShouldNotifyEffects()
        {
            if (ChildEffectController != null && ChildEffectController is DiscardDiceEffectController)
                return false;
            return true;
        }

        /// <summary>
        /// Discards the given dice, then moves them together with the already available ones into
        /// the hero's pool and rolls them. Union keeps each die once.
        /// </summary>
        protected void DiscardAndRollDice(HeroCardController hero, IEnumerable<Die> discardTheseFirst, IEnumerable<Die> alreadyAvailable)
        {
            DiscardDice(discardTheseFirst);

            var diceToMove = discardTheseFirst.Union(alreadyAvailable);
            MoveAndRollDice(diceToMove, RollDiceReason.Effect, hero.DicePool, hero, ShouldNotifyEffects());

        }

        #region Overrides of EffectController

        /// <summary>
        /// Acts only on roll-dice flows from this effect. For each hero with saved dice, a flow
        /// whose dice match the saved ones proceeds; otherwise a fresh roll of the saved dice is
        /// activated. If no hero has saved dice, the flow proceeds unchanged.
        /// </summary>
        public override void DoEffect(FlowInfo flowInfo)
        {
            // Intercept Dice Rolls
            if (flowInfo.IsRollDice && flowInfo.Source == Effect)
            {
                bool intercepted = false;
                foreach (HeroCardController hero in HeroCardControllers)
                {
                    IEnumerable<Die> dice = LoadHeroDice(hero);
                    if (dice != null)
                    {
                        intercepted = true;
                        // We can stop intercepting if we see that the dice match what we expect them to be
                        if (dice.ContainsOnly(flowInfo.Dice))
                            GameController.RollDice(flowInfo, true);
                        else
                            ActivateRollDice(dice, RollDiceReason.Effect, hero);
                    }
                }
                if (!intercepted)
                    GameController.RollDice(flowInfo, true);
            }
        }

        public override bool IsEffectLimitedByPeril()
        {
            if (IsCurrentChallengePeril())
            {
                if (CurrentPerilOptionDieType != null)
                    if (DieTypesToRoll.Any(dt => dt != DieType.Heroic && dt != CurrentPerilOptionDieType.Value))
                        return true;
            }
            return base.IsEffectLimitedByPeril();
        }

        #endregion

        #region Extra Data Storage

        /// <summary>
        /// Also drops the discarded dice from EffectDice, so later reads no longer include them.
        /// </summary>
        private void DiscardAndUpdateEffectDice(SelectDiceActivation activation)
        {
            DiscardDice(activation.SelectedDice);
            if (EffectDice != null)
                EffectDice = EffectDice.Where(d => !activation.SelectedDice.Contains(d));
        }

        /// <summary>
        /// Stores a flag and the dice under the same per-hero key; the flag is false when dice is
        /// null.
        /// </summary>
        private void SaveHeroDice(HeroCardController hero, IEnumerable<Die> dice)
        {
            bool isSaved = dice != null;
            SetPropertyBool(hero.Identifier + HeroDiceKey, isSaved);
            SetPropertyDice(hero.Identifier + HeroDiceKey, dice);
        }

        /// <summary>
        /// Returns null unless the flag was set, so a hero with nothing saved is skipped by the
        /// interception in DoEffect(FlowInfo).
        /// </summary>
        private IEnumerable<Die> LoadHeroDice(HeroCardController hero)
        {
            if (GetPropertyBool(hero.Identifier + HeroDiceKey, false).Value)
                return GetPropertyDice(hero.Identifier + HeroDiceKey);

            return null;
        }

        #endregion
    }
}
