/*
 * Answers the rule questions the engine asks about the current game, mostly without changing it,
 * by combining the Game model, the journal of past actions and the answers of effects registered
 * under ask types. Effects register through AddToAskList. FindAskers keeps those in play and
 * orders them by priority, and AskAll folds their yes, no or no-opinion answers so that one "no"
 * settles it. The journal helpers compare each entry's turn and round index with the current ones.
 * The checks on dice, challenge boxes, doors, levels, skills and potions are built on these
 * pieces. GetFinalSufferConsequenceAdjustments instead passes control from effect to effect
 * through callbacks, so it can wait for the heroes' choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public partial class GameController
    {
        /// <summary>
        /// Used by GetMaximumNumberOfDoors when no effect answers AskType.MaximumNumberOfDoors.
        /// </summary>
        private const int DefaultNumberOfDoorsToExplore = 2;

        /// <summary>
        /// Dice are gathered type by type in this order, so GetDiceToGatherForHero returns Strength
        /// dice first, then Agility, then Magic; the poison die and heroic dice are not gathered
        /// here.
        /// </summary>
        private static readonly DieType[] GatheredDieTypes = { DieType.Strength, DieType.Agility, DieType.Magic };

        /// <summary>
        /// One list of effects per ask type. Nothing here removes an entry; whether an effect is in
        /// play is decided each time FindAskers runs.
        /// </summary>
        private readonly Dictionary<AskType, List<EffectController>> _askList = new Dictionary<AskType, List<EffectController>>();

        public IEnumerable<DeckType> DeckTypes { get { return Game.DeckTypes; } }

        public bool IsHybridDeck { get { return Game.IsHybridDeck; } }

        public int NumberOfLeavesOnOpenDoors { get { return OpenDoorsInDoorArea.Count(ecc => ecc.HasLeaf); } }

        #region Asking effects

        /// <summary>
        /// The list for an ask type is created on its first registration.
        /// </summary>
        public void AddToAskList(AskType askType, EffectController effectController)
        {
            List<EffectController> askers;
            if (!_askList.TryGetValue(askType, out askers))
            {
                askers = new List<EffectController>();
                _askList.Add(askType, askers);
            }
            // Skips a repeated registration, so the same effect is not asked twice by AskAll or
            // counted twice by the Sum and Max over askers.
            if (!askers.Contains(effectController))
            {
                askers.Add(effectController);
            }
        }

        /// <summary>
        /// The effects registered for the ask that are in play now, highest priority first: a skill's once a hero has it, a potion's while it works.
        /// </summary>
        private IEnumerable<EffectController> FindAskers(AskType askType)
        {
            List<EffectController> askers;
            if (!_askList.TryGetValue(askType, out askers))
            {
                return Enumerable.Empty<EffectController>();
            }
            // A skill's effect counts only while the skill has an owning hero; an effect with no
            // skill owner counts unless a potion owns it and it is not watching actions. OrderBy
            // sorts by ascending EffectPriority and keeps registration order for equal values, and
            // the result is copied into a list.
            return askers.Where(e => IsEffectInPlay(e)
                    && (e.OwnerSkillController != null ? e.OwnerSkillController.OwnerHeroCardController != null : e.OwnerPotionController == null || e.IsWatchingActions))
                .OrderBy(e => e.EffectPriority)
                .ToList();
        }

        /// <summary>
        /// False if any effect answers false, else true if any answers true, else null.
        /// </summary>
        private bool? AskAll(AskType askType, Func<EffectController, bool?> ask)
        {
            // Stays null while every effect answers null; with no askers at all the method returns
            // null.
            bool? result = null;
            foreach (EffectController effectController in FindAskers(askType))
            {
                bool? answer = ask(effectController);
                // Stops at the first false, so effects later in priority order are not asked at
                // all.
                if (answer == false)
                {
                    return false;
                }
                // Keeps the first non-null answer. Example: answers null, true, null give true;
                // answers null, true, false give false at the third effect.
                result = result ?? answer;
            }
            return result;
        }

        public bool? AskIfDieCanBePlacedInChallengeBox(Die die, ChallengeBoxController box)
        {
            return AskAll(AskType.DieCanBePlacedInChallengeBox, e => e.AskIfDieCanBePlacedInChallengeBox(die, box));
        }

        public bool CanDiceBeRerolled()
        {
            // "!= false" turns "no opinion" (null) into "allowed", so only an explicit veto blocks
            // rerolls; the same pattern is used by the other yes/no rule checks below.
            return AskAll(AskType.DiceCanBeRerolled, e => e.AskIfDiceCanBeRerolled()) != false;
        }

        public bool CanDieValuesBeIncreased()
        {
            return AskAll(AskType.DieValuesCanBeIncreased, e => e.AskIfDieValuesCanBeIncreased()) != false;
        }

        public bool ShouldSplitDamageEqually()
        {
            // With one hero there is nothing to split; with two, splitting is the default unless
            // an effect answers false.
            return NumberOfHeroes == 2 && AskAll(AskType.HeroesMustSplitDamageEqually, e => e.AskIfHeroesMustSplitDamageEqually()) != false;
        }

        /// <summary>
        /// A poison token is removed whether or not the roll succeeds, except on success with a hybrid deck.
        /// </summary>
        public bool ShouldRemovePoisonTokenWhenResistingPoison(bool wasSuccessful)
        {
            // With a successful roll in a hybrid deck the effects are not asked and the answer is
            // false; otherwise it is true unless an effect answers false.
            return !(wasSuccessful && IsHybridDeck)
                && AskAll(AskType.PoisonTokenIsRemovedWhenResistingPoison, e => e.AskIfPoisonTokenIsRemovedWhenResistingPoison(wasSuccessful)) != false;
        }

        public bool CanHeroEverUseSkill(HeroCardController hero, SkillController skill, out EffectController effectThatPreventsSkillGain)
        {
            // Effects owned by a different hero are ignored, and so are the skill's own effect and
            // its children, so a skill cannot block itself. The first effect answering false is
            // returned through the out parameter; if none does it is null and the method returns
            // true.
            effectThatPreventsSkillGain = FindAskers(AskType.HeroCanEverUseSkill)
                .FirstOrDefault(e => (e.OwnerHeroCardController == null || e.OwnerHeroCardController == hero)
                    && !skill.EffectController.SelfAndChildEffectControllers.Contains(e)
                    && e.AskIfHeroCanEverUseSkill(hero, skill) == false);
            return effectThatPreventsSkillGain == null;
        }

        /// <summary>
        /// Consequences of the current challenge's uncovered boxes (and skulls of covered ones); with includeEffectAdjustments,
        /// also what the effects in play would add or prevent (a skill's only if it is passive or was used this turn or round).
        /// </summary>
        public ConsequencesPreview GetCurrentConsequences(bool includeEffectAdjustments)
        {
            // Covered boxes drop out of the preview unless they carry skulls, so skulls are
            // counted even after the box is covered.
            var preview = new ConsequencesPreview(ActiveChallengeBoxesForCurrentChallenge.Where(cbc => !cbc.IsFullyCovered || cbc.HasSkulls).ToList());
            if (includeEffectAdjustments)
            {
                // Totals from the boxes alone, taken before any effect entry is added; every
                // effect receives them along with the running totals.
                int originalWounds = preview.TotalWoundsFromChallengeBoxes;
                int originalTime = preview.TotalTimeFromChallengeBoxes;
                int originalPoison = preview.TotalPoisonFromChallengeBoxes;
                // Joins the askers of the four adjustment types. Distinct keeps an effect
                // registered for several types from adding two entries, and the skill filter
                // leaves out active skills not used this turn or round. The list is sorted again
                // because SelectMany puts the four per-type lists one after another.
                IEnumerable<EffectController> effects = new[] { AskType.AmountOfDamageAdjustments, AskType.AmountOfTimeAdjustments, AskType.AmountOfPoisonAdjustments, AskType.AmountOfSkullAdjustments }
                    .SelectMany(FindAskers)
                    .Distinct()
                    .Where(e => e.OwnerSkillController == null || e.OwnerSkillController.IsPassive || HasSkillBeenUsedThisTurnOrRound(e.OwnerSkillController))
                    .OrderBy(e => e.EffectPriority)
                    .ToList();
                foreach (EffectController effect in effects)
                {
                    // Reset for each effect and passed by ref through its three answers, so any of
                    // them can mark that effect's entry as an assumption.
                    bool isAssumption = false;
                    // Read anew for each effect, after the previous effect's entry has been added
                    // to the preview.
                    int wounds = preview.TotalWoundsFromBoxesAndEffects;
                    int time = preview.TotalTimeFromBoxesAndEffects;
                    int poison = preview.TotalPoisonFromBoxesAndEffects;
                    // A null answer means no adjustment and is recorded as 0.
                    int woundsAdjustment = effect.AskForAmountOfDamageAdjustments(wounds, time, poison, originalWounds, originalTime, originalPoison, ref isAssumption) ?? 0;
                    int timeAdjustment = effect.AskForAmountOfTimeAdjustments(wounds, time, poison, originalWounds, originalTime, originalPoison, ref isAssumption) ?? 0;
                    int poisonAdjustment = effect.AskForAmountOfPoisonAdjustments(wounds, time, poison, originalWounds, originalTime, originalPoison, ref isAssumption) ?? 0;
                    int skullsAdjustment = effect.AskForAmountOfSkullAdjustments(preview.TotalSkullsFromBoxesAndEffects) ?? 0;
                    preview.AddConsequencesAdjusmentEntry(new ConsequencesAdjustmentEntry(effect, woundsAdjustment, timeAdjustment, poisonAdjustment, skullsAdjustment, isAssumption));
                }
            }
            return preview;
        }

        /// <summary>
        /// Lets each effect make its final adjustment in turn (some ask the heroes), then calls the response.
        /// </summary>
        public void GetFinalSufferConsequenceAdjustments(SufferConsequencesAction action, Action response)
        {
            // Copied to a list so the index stays valid while effects run. Each effect receives
            // next and must call it to hand on to the following effect; the response runs only
            // after the last one calls it, and at once if there are no askers.
            List<EffectController> askers = FindAskers(AskType.FinalSufferConsequenceAdjustments).ToList();
            int index = 0;
            Action next = null;
            next = () =>
            {
                if (index < askers.Count)
                {
                    askers[index++].AskForFinalSufferConsequenceAdjustments(action, next);
                }
                else if (response != null)
                {
                    response();
                }
            };
            next();
        }

        #endregion

        #region Journal

        private bool IsThisTurnOrRound(JournalEntry entry)
        {
            // Both indexes must match, so an entry from the same turn but an earlier round does
            // not count.
            return entry.TurnIndex == Game.CurrentTurnIndex && entry.RoundIndex == Game.CurrentRoundIndex;
        }

        public IEnumerable<T> FindJournalEntriesThisTurnOrRound<T>(Func<T, bool> criteria = null) where T : JournalEntry
        {
            return Journal.FindJournalEntries(criteria).Where(IsThisTurnOrRound);
        }

        public bool HasJournalEntriesThisTurnOrRound(IEnumerable<JournalEntry> entries)
        {
            return entries.Any(IsThisTurnOrRound);
        }

        public bool HasEnteredRoomThisGame(Func<EncounterCard, bool> criteria)
        {
            return Journal.FindEnterRoomJournalEntries(e => criteria(e.RoomEntered)).Any();
        }

        /// <summary>
        /// Wounds the heroes took in the boss fight, which is the game's last turn; 0 before it starts.
        /// </summary>
        public int GetTotalAmountOfDamageTakenByHeroesDuringBossFight()
        {
            // Returns 0 whenever the current challenge is not the boss.
            if (!IsCurrentChallengeBoss())
            {
                return 0;
            }
            // Only damage taken by a hero counts. Entries are matched on turn index alone, so
            // damage from every round of the boss turn adds up.
            return Journal.FindTakeDamageJournalEntries(e => e.HeroThatTookDamage != null && e.TurnIndex == Game.CurrentTurnIndex)
                .Sum(e => e.AmountOfDamageTaken);
        }

        public bool HasSkillBeenUsedThisTurnOrRound(SkillController skillController)
        {
            // The skill matches an entry through IsOrWasBaseModel, so an entry is compared with
            // the skill's current and earlier models alike.
            return FindJournalEntriesThisTurnOrRound<UseSkillJournalEntry>(e => skillController.IsOrWasBaseModel(e.SkillUsed)).Any();
        }

        public bool HasSkillBeenUsedThisFloor(SkillController skillController)
        {
            // Any use on the current floor counts, whatever its turn or round.
            return Journal.FindUseSkillEntries(e => e.FloorNumber == DungeonCardController.CurrentFloorNumber && skillController.IsOrWasBaseModel(e.SkillUsed)).Any();
        }

        public bool HasSkillBeenExhausted(SkillController skillController)
        {
            // A skill may carry either limit or both; reaching either one exhausts it.
            return (skillController.IsEffectLimitedByTurnOrRound && HasSkillBeenUsedThisTurnOrRound(skillController))
                || (skillController.IsEffectLimitedByFloor && HasSkillBeenUsedThisFloor(skillController));
        }

        public bool HasDoorBeenOpenedThisTurn(EncounterCardController door)
        {
            return FindJournalEntriesThisTurnOrRound<OpenDoorJournalEntry>(e => door.IsCard(e.DoorOpened)).Any();
        }

        public bool HaveDiceBeenRolledThisTurnOrRound()
        {
            return FindJournalEntriesThisTurnOrRound<RollDieJournalEntry>().Any();
        }

        public int GetNumberOfTimesDieHasBeenPlacedInChallengeBoxThisTurnOrRound(ChallengeBoxController box)
        {
            // Counts every move into the box this turn or round, including moves of dice that were
            // later taken out again.
            return FindJournalEntriesThisTurnOrRound<MoveDieJournalEntry>(e => box.IsLocation(e.ToLocation)).Count();
        }

        public IEnumerable<InitialDieRollJournalEntry> GetInitialRollsForCurrentChallenge()
        {
            return FindJournalEntriesThisTurnOrRound<InitialDieRollJournalEntry>(e => e.ChallengeWhenDieWasRolled == Game.CurrentChallenge);
        }

        public bool HaveAllEncounterChallengeBoxesBeenFullyCoveredThisGame()
        {
            // True when no suffer-consequences entry in the whole journal lists an uncovered box
            // owned by that entry's encounter card; boxes owned by anything else are not checked.
            // An empty journal gives true.
            return !Journal.FindSufferConsequencesJournalEntries(e => e.UncoveredChallengeBoxes.Any(cb => cb.OwnerCard == e.EncounterCard)).Any();
        }

        #endregion

        #region Challenges and challenge boxes

        public bool IsCurrentChallengeFoe()
        {
            return CurrentChallengeController.IsNotNullAnd(c => c.IsFoe);
        }

        public bool IsCurrentChallengeCombat()
        {
            return CurrentChallengeController.IsNotNullAnd(c => c.IsCombat);
        }

        public bool IsCurrentChallengeBoss()
        {
            return CurrentChallengeController.IsNotNullAnd(c => c.IsBoss);
        }

        public bool IsCurrentChallengePeril()
        {
            return CurrentChallengeController.IsNotNullAnd(c => c.IsPeril);
        }

        /// <summary>
        /// The heroes face a challenge: the boss, or the encounter of the room they entered.
        /// </summary>
        public bool IsCurrentBattleActive()
        {
            // Outside the boss fight the heroes must have entered the current encounter's room
            // this turn or round; a finished game is never in battle.
            return !IsGameOver && (IsCurrentChallengeBoss() || IsInRoom());
        }

        public bool IsInRoom(EncounterCardController room = null)
        {
            EncounterCardController current = CurrentEncounterCardController;
            // A matching current card is not enough; the room must also have been entered this
            // turn or round, according to the journal.
            return current != null && (room == null || room == current)
                && FindJournalEntriesThisTurnOrRound<EnterRoomJournalEntry>(e => current.IsCard(e.RoomEntered)).Any();
        }

        public bool IsChallengeBoxArmor(ChallengeBoxController box)
        {
            // The effects' answer overrides the box model: a single false makes the box non-armor
            // even if it is armor in the model. Only when every effect gives null does the model's
            // IsArmor decide.
            return AskAll(AskType.ChallengeBoxIsArmor, e => e.AskIfChallengeBoxIsArmor(box)) ?? ((ChallengeBox)box.BaseModel).IsArmor;
        }

        public int? GetChallengeBoxValue(ChallengeBoxController box, int? initialValue)
        {
            if (initialValue == null)
            {
                return null;
            }
            // Addition binds tighter than ??, and Sum over nullable ints skips nulls and gives 0
            // for none, so the result is initial plus adjustments, clamped to at least 1. Example:
            // 5 with adjustments -2 and -4 gives -1, returned as 1. A null initial value stays
            // null.
            return Math.Max(1, initialValue.Value + FindAskers(AskType.ChallengeBoxValueIsAdjusted).Sum(e => e.AskForChallengeBoxValueAdjustments(box)) ?? 0);
        }

        /// <summary>
        /// Null means no limit (a multi box).
        /// </summary>
        public int? GetChallengeBoxDiceCapacity(ChallengeBoxController box)
        {
            // Max over nullable ints ignores nulls, and is null when every answer is null or there
            // are no askers; the box's own DiceCapacity is used then. Example: answers null and 2
            // give 2.
            return FindAskers(AskType.ChallengeBoxDiceCapacity).Max(e => e.AskForChallengeBoxDiceCapacity(box)) ?? box.DiceCapacity;
        }

        public bool AreAllArmorBoxesCovered()
        {
            // True when the challenge has no armor boxes, since All is true for an empty sequence.
            return ActiveChallengeBoxesForCurrentChallenge.Where(cbc => cbc.IsArmor).All(cbc => cbc.IsFullyCovered);
        }

        public bool DoAnyArmorBoxesHaveSpaceForMoreDice()
        {
            return ActiveChallengeBoxesForCurrentChallenge.Any(cbc => cbc.IsArmor && cbc.CanAcceptMoreDice());
        }

        public bool DoAnyNonArmorBoxesContainDice()
        {
            return ActiveChallengeBoxesForCurrentChallenge.Any(cbc => !cbc.IsArmor && cbc.NumberOfDice > 0);
        }

        /// <summary>
        /// A die covering an armor box stays there while other boxes hold dice.
        /// </summary>
        public bool IsDieLockedInArmorBox(Die die)
        {
            ChallengeBoxController box = ActiveChallengeBoxesForCurrentChallenge.FirstOrDefault(cbc => cbc.HasDie(die));
            // Locked only while some non-armor box holds dice and taking the die out would drop
            // the armor box's total below its value; a die with no value counts as 0. Example: box
            // value 4 holding 5 and 2, the 2 is free (5 is left), the 5 is locked (2 is left).
            return box != null && box.IsArmor && DoAnyNonArmorBoxesContainDice()
                && box.TotalDiceValue - die.CurrentValue.GetValueOrDefault() < box.BoxValue;
        }

        /// <summary>
        /// Heroic dice are wild; a box without a die type takes any die but the poison die.
        /// </summary>
        public bool IsValidDieTypeForChallengeBox(Die die, ChallengeBoxController box)
        {
            // The poison die fits no box; a heroic die fits a box of any die type.
            return !die.IsPoison() && (die.IsHeroic() || !box.DieType.HasValue || box.DieType.Value == die.DieType);
        }

        /// <summary>
        /// Armor boxes are covered first, and a box holding one die needs a die of at least its value.
        /// </summary>
        public bool CanDieBePlacedInChallengeBox(Die die, ChallengeBoxController box)
        {
            // Rules out a missing die or box, a die without a value, a locked or reserved die, a
            // die already in this box or locked in an armor box, a wrong type, a full box, and
            // non-armor boxes while any armor box is uncovered or the die must cover armor.
            if (die == null || box == null || !die.HasCurrentValue || die.IsLockedByEffect || die.MustSpendOnSkill || box.HasDie(die)
                || IsDieLockedInArmorBox(die) || !IsValidDieTypeForChallengeBox(die, box) || !box.CanAcceptMoreDice()
                || (!box.IsArmor && (die.MustCoverArmorBox || !AreAllArmorBoxesCovered())))
            {
                return false;
            }
            // A box taking a single die needs that die to reach the box value on its own: box 5
            // refuses a 4. Boxes with more or unlimited capacity may be filled by several dice
            // adding up.
            if (GetChallengeBoxDiceCapacity(box) == 1 && box.BoxValue > die.CurrentValue)
            {
                return false;
            }
            // Effects can only veto here; a true answer does not undo any of the checks above.
            return AskIfDieCanBePlacedInChallengeBox(die, box) != false;
        }

        /// <summary>
        /// Null when the die may move, otherwise why it may not.
        /// </summary>
        public CannotMoveDieReason? IsDieMovable(Die die)
        {
            // The checks run in this order, so when several apply the first one is the reason
            // reported.
            if (die.OwnerLocation != null && die.OwnerLocation.IsHeroicFeatStorage)
            {
                return CannotMoveDieReason.StoredHeroicDie;
            }
            if (!die.HasCurrentValue)
            {
                return CannotMoveDieReason.WaitingToBeAssignedValue;
            }
            if (die.IsLockedByEffect)
            {
                return CannotMoveDieReason.LockedByEffect;
            }
            if (IsDieLockedInArmorBox(die))
            {
                return CannotMoveDieReason.LockedInArmorBox;
            }
            return null;
        }

        public bool CanClaimLoot()
        {
            EncounterCardController card = CurrentEncounterCardController;
            // Needs a current encounter card and a running game, and no effect answering false.
            return card != null && !IsGameOver && AskAll(AskType.EncounterCardCanBeLooted, e => e.AskIfEncounterCardCanBeLooted(card)) != false;
        }

        #endregion

        #region Dungeon

        public int GetMaximumNumberOfDoors()
        {
            // The largest answer wins; if every answer is null, or there are no askers, the
            // default of 2 applies.
            return FindAskers(AskType.MaximumNumberOfDoors).Max(e => e.AskForMaximumNumberOfDoors()) ?? DefaultNumberOfDoorsToExplore;
        }

        public int GetNumberOfDoorsToExplore()
        {
            // Limited both by the effects' maximum and by the free slots left in the door area.
            // Example: maximum 2 with 1 free slot gives 1; a door area already full or over the
            // limit gives 0.
            return Math.Max(0, Math.Min(GetMaximumNumberOfDoors(), Constants.MaximumNumberOfDoors - NumberOfDoorsInDoorArea));
        }

        public bool CanExplore()
        {
            return GetNumberOfDoorsToExplore() > 0;
        }

        public bool CanOpenOrEnterDoors()
        {
            return NumberOfDoorsInDoorArea > 0;
        }

        public bool IsPotionIdentified(string identifier)
        {
            return Game.Potions.Any(p => p.Identifier == identifier);
        }

        public bool MustResistPoison()
        {
            // Only in Forest of Shadows mode, and only if some hero holds a poison token.
            return IsForestOfShadowsMode && HeroCardControllers.Any(hcc => hcc.NumberOfPoisonTokens > 0);
        }

        public bool CanLevelUp()
        {
            // A level with no ExperienceToLevelUp cannot be left, even below the maximum level.
            return CurrentLevelController.LevelNumber < Constants.MaximumHeroLevelNumber && CurrentLevelController.ExperienceToLevelUp.HasValue;
        }

        public bool CanConvertExperienceToPotionTokens()
        {
            int? cost = CurrentLevelController.ExperienceToGainPotionToken;
            // Needs a cost for this level, enough experience, and a potion token left in the
            // general supply.
            return cost.HasValue && CurrentExperiencePoints >= cost.Value && GeneralSupply.PotionTokens > 0;
        }

        #endregion

        #region Heroes

        public bool IsHeroAboutToCollapse(HeroCardController hero)
        {
            // A hero at zero or negative health counts as about to collapse.
            return hero.CurrentHealth <= 0;
        }

        public bool WillHeroSurviveDamage(HeroCardController hero)
        {
            return !IsHeroAboutToCollapse(hero);
        }

        public bool HasMaximumNumberOfItems(HeroCardController hero)
        {
            return hero.NumberOfItems >= CurrentLevelController.MaximumNumberOfItems;
        }

        public bool HasMaximumNumberOfSkills(HeroCardController hero)
        {
            return hero.NumberOfGainedSkills >= CurrentLevelController.MaximumNumberOfSkills;
        }

        /// <summary>
        /// The number of dice of a type the hero gathers: the stat, unless effects answer (then the largest answer, or the smallest if not maximizing).
        /// </summary>
        private int GetNumberOfDiceToGather(HeroCardController hero, DieType dieType, bool maximizeDice)
        {
            // The answers are taken once and reused. Max and Min skip nulls. Example: answers
            // null, 3, 1 give 3 when maximizing and 1 otherwise. With no non-null answer the
            // hero's stat is used, and 0 if that is null.
            IEnumerable<int?> answers = FindAskers(AskType.GatherDiceAmount).Select(e => e.AskForGatherDiceAmount(hero, dieType)).ToList();
            return (maximizeDice ? answers.Max() : answers.Min()) ?? hero.GetStat(dieType) ?? 0;
        }

        /// <summary>
        /// maximizeDice is passed by ref but only read here.
        /// </summary>
        public IEnumerable<Die> GetDiceToGatherForHero(HeroCardController hero, ref bool maximizeDice)
        {
            var dice = new List<Die>();
            foreach (DieType dieType in GatheredDieTypes)
            {
                int count = GetNumberOfDiceToGather(hero, dieType, maximizeDice);
                // Take yields fewer dice when the supply holds fewer than count; no error is
                // raised.
                dice.AddRange(GeneralSupply.FindDiceAtLocation(d => d.DieType == dieType).Take(count));
            }
            return dice;
        }

        public bool CanGatherAllDice()
        {
            // For each type, the heroes' maximized needs are added up and compared with that
            // type's dice in the supply. Example: needs of 3 and 2 Strength dice with 4 in the
            // supply give false.
            return GatheredDieTypes.All(dt => HeroCardControllers.Sum(hcc => GetNumberOfDiceToGather(hcc, dt, true)) <= GeneralSupply.FindDiceAtLocation(d => d.DieType == dt).Count());
        }

        /// <summary>
        /// No encounter types means usable in any encounter.
        /// </summary>
        private bool IsUsableInCurrentChallenge(ILimitEncounterTypes limits)
        {
            // In the boss fight only IsUsableInBossFight matters, whatever encounter types are
            // listed.
            if (IsCurrentChallengeBoss())
            {
                return limits.IsUsableInBossFight;
            }
            if (limits.IsUsableInBossFightOnly)
            {
                return false;
            }
            if (limits.EncounterTypes == null || !limits.EncounterTypes.Any())
            {
                return true;
            }
            // A peril checks IsUsableInPeril and a foe checks IsUsableInCombat; if the current
            // challenge is neither, the answer is true.
            return IsCurrentChallengePeril() ? limits.IsUsableInPeril : !IsCurrentChallengeFoe() || limits.IsUsableInCombat;
        }

        public bool CanBeActivatedNow(SkillController skillController)
        {
            HeroCardController hero = skillController.OwnerHeroCardController;
            EffectController preventingEffect;
            // A skill without an owning hero, or a passive one, is never activated here; the
            // skill's own CanBeActivatedNow is asked last.
            return hero != null && !skillController.IsPassive && !HasSkillBeenExhausted(skillController)
                && IsUsableInCurrentChallenge(skillController)
                && CanHeroEverUseSkill(hero, skillController, out preventingEffect)
                && skillController.CanBeActivatedNow();
        }

        public bool CanBeActivatedNow(PotionController potionController)
        {
            int? maximumUses = potionController.MaximumUsesPerTurn;
            // Needs a potion token, and if the potion has a per-turn limit, fewer uses this turn
            // or round than that limit.
            return NumberOfPotionTokens > 0 && IsUsableInCurrentChallenge(potionController)
                && !(maximumUses.HasValue && FindJournalEntriesThisTurnOrRound<UsePotionJournalEntry>(e => potionController.IsPotion(e.PotionUsed)).Count() >= maximumUses.Value)
                && potionController.CanBeActivatedNow();
        }

        public bool CanUseHeroicFeat(HeroCardController hero)
        {
            HeroicFeatController feat = hero.HeroicFeatController;
            // Needs a feat, usable in this challenge, that reports it can be both activated and
            // enabled now.
            return feat != null && IsUsableInCurrentChallenge(feat) && feat.CanBeActivatedNow() && feat.CanBeEnabledNow();
        }

        public bool ShouldActivateHeroicFeat(HeroCardController hero)
        {
            // Gives the same answer as CanUseHeroicFeat.
            return CanUseHeroicFeat(hero);
        }

        #endregion
    }
}
