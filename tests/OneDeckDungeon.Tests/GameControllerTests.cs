/*
 * Tests the One Deck Dungeon engine by driving a GameController the way a player would and
 * checking the counters it exposes, such as time, wounds, dice, tokens, floors and experience.
 * Most tests start a seeded game and use PlayUntil, which repeats Step until a chosen situation
 * comes up. Step takes the enabled activation that the example program ranks first and can answer,
 * rolling every die to a fixed value, or moves to the next state when nothing is offered. Once the
 * situation is reached, the test performs one rule directly, through activations, EffectOf-built
 * card effects or controller calls, and asserts what changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Boomlagoon.JSON;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.View;
using OneDeckDungeon.Example;
using Xunit;

namespace OneDeckDungeon.Tests
{
    /// <summary>
    /// Puts every test in the shared xUnit "Definitions" collection, so none of them runs in
    /// parallel with other tests in that collection.
    /// </summary>
    [Collection("Definitions")]
    public class GameControllerTests
    {
        // A started game, the heroes' first choice waiting.
        static GameController Start(int seed, params string[] heroes)
        {
            // Falls back to a lone Warrior when no hero is named. The dungeon, the Healing potion
            // and the seed are fixed, so the helpers below replay the same sequence of play on
            // every run.
            var gc = new GameController(new Game("DragonsCave", heroes.Length > 0 ? heroes : new[] { "Warrior" }, new[] { "Healing" }, seed));
            // Passes false as the first argument, while the save test passes true when it starts a
            // game loaded from a continue file.
            gc.StartGame(false, true);
            return gc;
        }

        static void Roll(RollDiceActivation roll, int value)
        {
            // Forces each die to the requested value, capped at its side count; asking for 6 on a
            // die with 4 sides gives 4.
            roll.GiveInfo(roll.DiceToRoll.ToDictionary(d => d, d => Math.Min(value, d.NumberOfSides)));
            roll.Proceed();
        }

        // One step of play as the example plays it (its priorities and answers), every die rolling `value`; false when nothing is left to do.
        static bool Step(GameController gc, int value, LootType loot = LootType.Experience, bool descend = true)
        {
            // Leaving out DescendActivation when descend is false keeps play on the current floor.
            // Candidates are tried in ascending example priority, and Answer is only consulted for
            // those ranked below int.MaxValue, so the first one that can be answered is proceeded.
            Activation next = gc.CurrentActivations.Where(a => a.IsEnabled && (descend || !(a is DescendActivation))).OrderBy(Program.Priority)
                .FirstOrDefault(a => Program.Priority(a) < int.MaxValue && Answer(gc, a, value, loot));
            if (next != null)
            {
                next.Proceed();
                return true;
            }
            // With no activation left to take, the only way forward is the next state; false tells
            // PlayUntil that play is stuck.
            if (!gc.IsReadyToEnterNextState) return false;
            gc.EnterNextState();
            return true;
        }

        static bool Answer(GameController gc, Activation a, int value, LootType loot)
        {
            switch (a)
            {
                // Gives the same clamped values as Roll but does not proceed, because Step
                // proceeds the chosen activation itself.
                case RollDiceActivation roll: roll.GiveInfo(roll.DiceToRoll.ToDictionary(d => d, d => Math.Min(value, d.NumberOfSides))); return true;
                // Claims the requested loot type only when it is offered; otherwise the example
                // program's own answer decides.
                case ClaimLootActivation l when l.LootTypeChoices.Contains(loot): l.GiveInfo(loot); return true;
                default: return Program.Answer(gc, a);
            }
        }

        // Plays simply until the condition holds.
        static void PlayUntil(GameController gc, Func<bool> until, int value = 6, LootType loot = LootType.Experience, bool descend = true)
        {
            // The 20000-step cap stops a run that never reaches the condition. Each step first
            // asserts that the game has not ended and that something could be done, naming the
            // ending or the state in the message.
            for (int i = 0; i < 20000 && !until(); i++)
            {
                Assert.False(gc.IsGameOver, "the game ended first: " + gc.Game.GameOverEndingResult);
                Assert.True(Step(gc, value, loot, descend), "nothing to do in " + gc.CurrentStateController);
            }
            // Fails here if the cap ran out before the condition held.
            Assert.True(until());
        }

        static T Only<T>(GameController gc, Func<T, bool> criteria = null) where T : Activation
        {
            // Single throws when there is no match or more than one, so every use also asserts
            // that exactly one such activation is offered.
            return gc.FindActivations(criteria).Single();
        }

        // Covers the box with dice from the pools, one placement at a time; false if no die fits.
        static bool Cover(GameController gc, ChallengeBoxController box)
        {
            while (!box.IsFullyCovered)
            {
                // Looks up the activation for this box on each pass and places the first pool die
                // it accepts, one die per proceed, until the box reports full coverage.
                var activation = Only<ChallengeBoxActivation>(gc, a => a.ChallengeBoxController == box);
                Die die = gc.DiceInDicePools.FirstOrDefault(activation.IsValidDiePlacement);
                // Returns with the box partly covered; the fight test ignores this result and
                // reads the coverage afterwards.
                if (die == null) return false;
                activation.PlaceDie(die);
                activation.Proceed();
            }
            return true;
        }

        static bool PlacingDiceOn(GameController gc, Func<ChallengeController, bool> challenge)
        {
            // The challenge predicate is only evaluated while dice are being placed, when a
            // current challenge controller exists for it to inspect.
            return gc.IsCurrentState(StateType.UseSkillsPlaceDice) && challenge(gc.CurrentChallengeController);
        }

        // A card's effect as the factory makes it, owned by the hero.
        static EffectController EffectOf(GameController gc, HeroCardController hero, string json)
        {
            // Builds the effect from a JSON definition labelled "Test", owned by the hero's model.
            // Callers run DoEffect themselves when they need the effect to fire.
            return EffectControllerFactory.CreateInstance(gc, new Effect(new EffectDefinition(JSONObject.Parse(json), "Test", false), hero.BaseModel));
        }

        [Fact]
        public void ExploringRevealsTwoClosedDoorsFromTheDeck()
        {
            var gc = Start(1);
            PlayUntil(gc, () => gc.IsActivated<ExploreActivation>());
            int time = gc.TimeRemaining;
            Only<ExploreActivation>(gc).Proceed();
            // Exploring reveals two doors and spends two time; for example, 30 time remaining
            // becomes 28.
            gc.EnterNextState();

            Assert.True(gc.IsCurrentState(StateType.Explore));
            Assert.Equal(2, gc.NumberOfClosedDoorsInDoorArea);
            Assert.Equal(time - 2, gc.TimeRemaining);
        }

        [Fact]
        public void OpeningADoorRevealsTheEncounterAndTheHeroesEnter()
        {
            var gc = Start(1);
            PlayUntil(gc, () => gc.IsActivated<SelectCardActivation>(a => a.SelectCardReason == SelectCardsReason.OpeningOrEnteringDoor));
            var select = Only<SelectCardActivation>(gc);
            // Opens the first door offered and keeps a reference to it, so it can later be matched
            // to the room the heroes enter.
            EncounterCardController door = select.CardChoices.First().ToEncounter();
            select.GiveInfo(door);
            select.Proceed();
            gc.EnterNextState();

            Assert.True(gc.IsCurrentState(StateType.OpenDoor));
            Assert.True(door.IsDoorOpen);
            var room = Only<EnterRoomOrFleeActivation>(gc);
            // True enters the room instead of fleeing, which makes the opened door the current
            // encounter.
            room.GiveInfo(true);
            room.Proceed();
            Assert.Same(door, gc.CurrentEncounterCardController);
            Assert.True(gc.IsInRoom(door));
        }

        [Fact]
        public void FightingAFoeOnlyTheUncoveredBoxesHaveConsequences()
        {
            var gc = Start(1);
            PlayUntil(gc, () => PlacingDiceOn(gc, c => c.IsFoe));
            var boxes = gc.ActiveChallengeBoxesForCurrentChallenge.ToList();
            // Leaves the last non-armor box uncovered so at least one box still has consequences
            // to suffer.
            ChallengeBoxController left = boxes.Last(b => !b.IsArmor);
            // Sorting on !IsArmor puts armor boxes first, because false sorts before true; a box
            // Cover cannot finish is counted as uncovered below.
            foreach (var box in boxes.Where(b => b != left).OrderBy(b => !b.IsArmor))
            {
                Cover(gc, box);
            }
            var uncovered = boxes.Where(b => !b.IsFullyCovered).ToList();
            // Requires at least one covered box that would have cost wounds or time, so the sums
            // below show that covered boxes add nothing.
            Assert.Contains(boxes, b => b.IsFullyCovered && b.ConsequenceWounds + b.ConsequenceTime > 0);
            int time = gc.TimeRemaining;

            Only<ContinueActivation>(gc).Proceed();
            gc.EnterNextState();

            Assert.True(gc.IsCurrentState(StateType.SufferConsequences));
            // Wounds and time lost must equal the totals of the uncovered boxes alone.
            Assert.Equal(uncovered.Sum(b => b.ConsequenceWounds), gc.OnePlayerHero.Wounds);
            Assert.Equal(uncovered.Sum(b => b.ConsequenceTime), time - gc.TimeRemaining);
        }

        [Fact]
        public void PayingAPerilSpendsTheChosenOptionsTime()
        {
            var gc = Start(1);
            PlayUntil(gc, () => gc.IsActivated<PerilOptionsActivation>());
            var peril = Only<PerilOptionsActivation>(gc);
            var options = peril.PerilOptionChoices.ToList();
            // Picks the first option that costs time, so the time check below is not trivially
            // zero.
            int index = options.FindIndex(o => o.CostTime > 0);
            Assert.True(index >= 0);
            // An index equal to the option count is one past the end (2 when there are two
            // options); the same activation stays offered and the game is not ready to move on.
            peril.GiveInfo(options.Count);
            peril.Proceed();
            Assert.Same(peril, Only<PerilOptionsActivation>(gc));
            Assert.False(gc.IsReadyToEnterNextState);
            peril.GiveInfo(index);
            peril.Proceed();
            int time = gc.TimeRemaining;
            gc.EnterNextState();

            Assert.True(gc.IsCurrentState(StateType.PerilPayment));
            Assert.Same(options[index], gc.CurrentPerilOptionController);
            // CostTime is nullable; the chosen option was picked for having a positive value, so
            // Value is present.
            Assert.Equal(options[index].CostTime.Value, time - gc.TimeRemaining);
        }

        [Fact]
        public void UsingASkillPaysItsDiceAndGainsItsDie()
        {
            var gc = Start(1);
            PlayUntil(gc, () => PlacingDiceOn(gc, c => c.IsFoe));
            HeroCardController hero = gc.OnePlayerHero;
            // The test pays for the hero's innate skill with two Agility dice.
            var skill = Only<SkillActivation>(gc, a => a.SkillController == hero.InnateSkillController);
            // Counts Strength dice before the skill so the gained die can be told apart.
            int strength = hero.DicePool.Dice.Count(d => d.DieType == DieType.Strength);
            foreach (Die die in hero.DicePool.Dice.Where(d => d.DieType == DieType.Agility).Take(2).ToList())
            {
                skill.PlaceDie(die);
                skill.Proceed();
            }
            // Ends payment after two placements; any rolls the skill asks for are forced to 6 so
            // the gained die has a value.
            skill.FinishedPayment();
            while (gc.IsActivated<RollDiceActivation>()) Roll(Only<RollDiceActivation>(gc), 6);

            Assert.True(gc.HasSkillBeenUsedThisTurnOrRound(hero.InnateSkillController));
            Assert.DoesNotContain(hero.DicePool.Dice, d => d.DieType == DieType.Agility);
            // One more Strength die that holds a current value shows the skill's die was gained
            // and rolled.
            Assert.Equal(strength + 1, hero.DicePool.Dice.Count(d => d.DieType == DieType.Strength && d.HasCurrentValue));
            // A used skill is no longer offered, matching the used-this-turn-or-round check above
            // it.
            Assert.False(gc.IsActivated<SkillActivation>(a => a.SkillController == hero.InnateSkillController));
        }

        [Fact]
        public void AdjustingDiceDownOrToAValueChangesTheChosenDie()
        {
            var gc = Start(1);
            // Every roll is 4 in this play, so dice with value 4 are available to adjust.
            PlayUntil(gc, () => PlacingDiceOn(gc, c => c.IsFoe), 4);
            HeroCardController hero = gc.OnePlayerHero;
            // The first pass sets a die from 4 to 6 with dieValue. The second picks another die
            // still at 4 and applies an adjustment of -1, giving 3.
            foreach (var (json, value) in new[] { ("\"dieValue\":6", 6), ("\"adjustment\":-1", 3) })
            {
                EffectOf(gc, hero, "{\"effectClassType\":\"AdjustDiceValue\",\"quantityOfDice\":\"1\"," + json + ",\"body\":\"\"}").DoEffect();
                var adjust = Only<AdjustDiceValueActivation>(gc);
                Die die = adjust.DiceChoices.First(d => d.CurrentValue == 4);
                adjust.GiveInfo(new[] { die });
                adjust.Proceed();
                Assert.Equal(value, die.CurrentValue);
                // A decrease is still made when no die may be increased.
                EffectOf(gc, hero, "{\"effectClassType\":\"CannotIncreaseDice\",\"body\":\"\"}");
            }
        }

        [Fact]
        public void GainingWoundValuedDiceTakesTheHerosWounds()
        {
            var gc = Start(1);
            HeroCardController hero = gc.OnePlayerHero;
            // Rolling 3 lets the foe wound the hero before the test proceeds.
            PlayUntil(gc, () => hero.Wounds > 0 && PlacingDiceOn(gc, c => c.IsFoe), 3);
            // A wound-valued die takes the hero's wounds, capped at 6 by the die's faces: 2 wounds
            // gives a 2, 8 wounds gives a 6.
            int value = Math.Min(6, hero.Wounds), magic = hero.DicePool.Dice.Count(d => d.DieType == DieType.Magic && d.CurrentValue == value);
            EffectOf(gc, hero, "{\"effectClassType\":\"GainDice\",\"dieCombos\":[\"magicwounds\"],\"body\":\"\"}").DoEffect();
            // Exactly one more Magic die showing that value proves the gained die took the wound
            // count.
            Assert.Equal(magic + 1, hero.DicePool.Dice.Count(d => d.DieType == DieType.Magic && d.CurrentValue == value));

            // One die of any type: the hero picks its type.
            EffectOf(gc, hero, "{\"effectClassType\":\"GainDice\",\"dieCombos\":[\"wounds\"],\"quantityOfDice\":\"1\",\"body\":\"\"}").DoEffect();
            Assert.NotEmpty(Only<SelectEffectActivation>(gc).EffectChoices);
        }

        [Fact]
        public void UsingAPotionHealsAndSpendsAToken()
        {
            var gc = Start(1);
            HeroCardController hero = gc.OnePlayerHero;
            // Waits for a wounded hero at a point where every offered activation is an enabled
            // potion, so drinking does not interrupt another choice.
            PlayUntil(gc, () => hero.Wounds > 0 && gc.CurrentActivations.Any() && gc.CurrentActivations.All(a => a is PotionActivation && a.IsEnabled), 3);
            Assert.True(gc.IsReadyToEnterNextState);
            int wounds = hero.Wounds, tokens = gc.NumberOfPotionTokens;
            Only<PotionActivation>(gc).Proceed();

            // Healing removes two wounds without going below zero: 3 wounds become 1 and 1 wound
            // becomes 0.
            Assert.Equal(Math.Max(0, wounds - 2), hero.Wounds);
            // One potion token is spent for each drink.
            Assert.Equal(tokens - 1, gc.NumberOfPotionTokens);
        }

        [Fact]
        public void DrinkingCureTakesPoisonOffTheHero()
        {
            // A separate dungeon is used here so the party starts with the cure potion instead of
            // Healing.
            var gc = new GameController(new Game("TheMudlands", new[] { "Warrior" }, new[] { Constants.InitialCurePotionIdentifier }, 1));
            gc.StartGame(false, true);
            HeroCardController hero = gc.OnePlayerHero;
            // Puts two poison tokens on the hero directly, then moves on so the potion is offered.
            gc.AdjustPoisonTokensOnHero(gc.CurrentStateController, hero, 2, MovePoisonTokensReason.Effect);
            gc.EnterNextState();
            Only<PotionActivation>(gc).Proceed();

            Assert.Equal(0, hero.NumberOfPoisonTokens);
            // The hero also has no wounds, so the poison has done no damage before it is cured.
            Assert.Equal(0, hero.Wounds);
        }

        // Two heroes play as the example plays, using their heroic feats one at a time; at each point where the game waits
        // after the engine suggested a save, the game continued from that save is the one that was left.
        [Fact]
        public void ContinuingFromTheSuggestedSaveGivesTheGameThatWasLeft()
        {
            // Creates the save folder, because saving for continue writes into it.
            Directory.CreateDirectory(GameSerializer.GetSaveFolder());
            var gc = new GameController(new Game("DragonsCave", new[] { "Archer", "Warrior" }, new[] { "Healing" }, 1));
            bool saved = false;
            // The handler records whether the latest suggested save succeeded; that flag marks the
            // next waiting point to compare.
            gc.OnSuggestSaveInvoker += () => saved = GameSerializer.SaveForContinue(gc.Game);
            gc.StartGame(false, true);
            // Fingerprints a game by state, time, open doors, each hero's wounds and sorted dice,
            // and the sorted activation names with their enabled flags. Sorting makes the
            // comparison independent of list order.
            Func<GameController, string> state = c => string.Join("|", c.CurrentStateController.StateType, c.TimeRemaining, c.NumberOfOpenDoorsInDoorArea,
                string.Join(",", c.HeroCardControllers.Select(h => h.Wounds + ":" + string.Join(" ", h.DicePool.Dice.Select(d => d.ToFriendlyString()).OrderBy(d => d)))),
                string.Join(",", c.CurrentActivations.Select(a => a.GetType().Name + a.IsEnabled).OrderBy(a => a)));

            for (int step = 0; step < 20000 && !gc.IsGameOver; step++)
            {
                // Compares only while the game waits on a choice, after a successful save, then
                // clears the flag so each save is checked once.
                if (saved && !gc.IsReadyToEnterNextState)
                {
                    saved = false;
                    var continued = new GameController(GameSerializer.LoadContinueGame());
                    // Starts the loaded game with true as the first argument, unlike the fresh
                    // games elsewhere.
                    continued.StartGame(true, true);
                    Assert.Equal(state(gc), state(continued));
                }
                // Heroic feats are taken only when nothing but feats, continues or potions is
                // offered, and at most one feat per step.
                bool featOnly = gc.CurrentActivations.All(a => a is HeroicFeatActivation || a is ContinueActivation || a is PotionActivation);
                // Unlike Step, dice are not forced here; rolls go through the example program's
                // own answers.
                Activation next = gc.FindActivations<HeroicFeatActivation>(a => a.IsEnabled && featOnly).FirstOrDefault()
                    ?? gc.CurrentActivations.Where(a => a.IsEnabled).OrderBy(Program.Priority).FirstOrDefault(a => Program.Priority(a) < int.MaxValue && Program.Answer(gc, a));
                if (next != null) next.Proceed();
                else gc.EnterNextState();
            }
            Assert.True(gc.IsGameOver);
            // Deletes the continue file so a later run starts without it.
            GameSerializer.DeleteSaveFilename(GameSerializer.GetContinueGameFileName());
        }

        [Fact]
        public void UsingAHeroicFeatRollsTheStoredHeroicDice()
        {
            var gc = Start(1);
            PlayUntil(gc, () => gc.IsActivated<HeroicFeatActivation>(), 3);
            var feat = Only<HeroicFeatActivation>(gc);
            // Copies the stored dice before using the feat, because the storage is emptied.
            var stored = feat.HeroicFeatController.Storage.Dice.ToList();
            Assert.NotEmpty(stored);
            feat.Proceed();
            while (gc.IsActivated<SelectDiceActivation>() || gc.IsActivated<RollDiceActivation>()) Step(gc, 6);

            Assert.Empty(feat.HeroicFeatController.Storage.Dice);
            // Each stored die must now be in the hero's pool showing 6.
            Assert.All(stored, d => Assert.True(gc.OnePlayerHero.DicePool.Dice.Contains(d) && d.CurrentValue == 6));
        }

        [Fact]
        public void ClaimingLootAsAnItemASkillOrExperience()
        {
            var gc = Start(1);
            HeroCardController hero = gc.OnePlayerHero;
            // Maps each loot type to the place its card should land. The locations are read
            // through functions, after the play that leads to the claim.
            var places = new Dictionary<LootType, Func<LocationController>>
            {
                { LootType.Item, () => hero.ItemLocation },
                { LootType.SkillOrPotion, () => hero.SkillLocation },
                { LootType.Experience, () => gc.CurrentLevelController.ExperienceLocation },
            };
            foreach (var place in places)
            {
                // Skill-or-potion loot is only accepted when it carries a skill, so the card is
                // expected among the hero's skills.
                PlayUntil(gc, () => gc.IsActivated<ClaimLootActivation>(a => a.LootTypeChoices.Contains(place.Key) && (place.Key != LootType.SkillOrPotion || a.HasSkillReward)));
                var claim = Only<ClaimLootActivation>(gc);
                claim.GiveInfo(place.Key);
                claim.Proceed();
                Assert.Contains(claim.EncounterCardWithLoot, place.Value().CardControllers);
            }

            // A second game with seed 9 reaches loot that carries a potion reward.
            gc = Start(9);
            PlayUntil(gc, () => gc.IsActivated<ClaimLootActivation>(a => a.HasPotionReward && a.LootTypeChoices.Contains(LootType.SkillOrPotion)));
            var potion = Only<ClaimLootActivation>(gc);
            potion.GiveInfo(LootType.SkillOrPotion);
            potion.Proceed();
            Assert.Contains(potion.EncounterCardWithLoot, gc.IdentifiedPotionsLocation.CardControllers);
            // Besides moving the card to identified potions, the claim makes its potion active.
            Assert.Contains(potion.PotionController, gc.ActivePotionControllers);
        }

        [Fact]
        public void LevellingUpSpendsTheExperienceAndGainsTheLevelsPotion()
        {
            var gc = Start(1);
            // Waits until loot is claimed and at least six experience is held, so entering the
            // next state levels up.
            PlayUntil(gc, () => gc.IsCurrentState(StateType.ClaimLoot) && gc.IsReadyToEnterNextState && gc.CurrentExperiencePoints >= 6);
            int experience = gc.CurrentExperiencePoints, tokens = gc.NumberOfPotionTokens;
            gc.EnterNextState();

            Assert.Equal(2, gc.CurrentLevelNumber);
            Assert.Equal(tokens + 1, gc.NumberOfPotionTokens);
            // Levelling spends six experience: 7 becomes 1 and 6 becomes 0.
            Assert.Equal(experience - 6, gc.CurrentExperiencePoints);
        }

        [Fact]
        public void ConvertingExperienceToAPotionTokenCanBeDeclined()
        {
            var gc = Start(1);
            PlayUntil(gc, () => gc.IsActivated<ConvertExperienceToPotionActivation>());
            int experience = gc.CurrentExperiencePoints, tokens = gc.NumberOfPotionTokens;
            Only<ContinueActivation>(gc, a => a.ContinueReason == ContinueReason.SkipConvertExperienceToPotion).Proceed();

            // After declining, only potion activations are left, and experience and tokens stay
            // unchanged.
            Assert.Empty(gc.FindActivations(a => !(a is PotionActivation)));
            Assert.Equal(experience, gc.CurrentExperiencePoints);
            Assert.Equal(tokens, gc.NumberOfPotionTokens);
        }

        [Fact]
        public void StayingOnTheFloorThenDescendingLaterStartsTheNextFloor()
        {
            var gc = Start(1);
            PlayUntil(gc, () => gc.IsActivated<DescendActivation>());
            Assert.True(gc.IsStairsCardVisible);
            // Declining to descend leaves the game ready to move on with the stairs still visible.
            Only<ContinueActivation>(gc, a => a.ContinueReason == ContinueReason.SkipDescend).Proceed();
            Assert.True(gc.IsReadyToEnterNextState);
            // Play continues without descending until the next dungeon option is chosen, and the
            // floor number is still 1.
            PlayUntil(gc, () => gc.IsCurrentState(StateType.ChooseDungeonOption), descend: false);
            Assert.Equal(1, gc.DungeonCardController.CurrentFloorNumber);
            PlayUntil(gc, () => gc.IsActivated<DescendActivation>());
            Only<DescendActivation>(gc).Proceed();
            // Descending later starts floor 2 with the stairs hidden and no doors laid out.
            PlayUntil(gc, () => gc.IsCurrentState(StateType.StartOfFloor));

            Assert.Equal(2, gc.DungeonCardController.CurrentFloorNumber);
            Assert.False(gc.IsStairsCardVisible);
            Assert.Equal(0, gc.NumberOfDoorsInDoorArea);
        }

        [Fact]
        public void FacingTheBossCoveredSkullsStrikeItUntilItFalls()
        {
            // Seed 8 brings the heroes to the boss fight.
            var gc = Start(8);
            PlayUntil(gc, () => PlacingDiceOn(gc, c => c.IsBoss));
            BossController boss = gc.DungeonCardController.BossController;
            // At the boss, turning dice into a heroic die needs three dice.
            Assert.Equal(3, Only<ConvertDiceToHeroicDieActivation>(gc).NumberOfDiceRequiredForConversion);
            int health = boss.CurrentHealth;
            // Keeps the boss boxes so their coverage can be read once the strike begins.
            var boxes = gc.ActiveChallengeBoxesForCurrentChallenge.ToList();
            PlayUntil(gc, () => gc.IsCurrentState(StateType.StrikeTheBoss));

            int skulls = boxes.Where(b => b.IsFullyCovered).Sum(b => b.ConsequenceSkulls);
            Assert.True(skulls > 0);
            // Health lost equals the skulls on fully covered boxes: 3 skulls on a boss with 20
            // health leave 17.
            Assert.Equal(health - skulls, boss.CurrentHealth);
            PlayUntil(gc, () => gc.IsGameOver);
            Assert.Equal(EndingResult.WinBossDefeated, gc.Game.GameOverEndingResult);
        }

        [Fact]
        public void AWholeGamePlaysToItsEndingForOneHeroAndForTwo()
        {
            foreach (var heroes in new[] { new[] { "Warrior" }, new[] { "Warrior", "Mage" } })
            {
                var gc = new GameController(new Game("DragonsCave", heroes, new[] { "Healing" }, 1));
                // Plays the whole game with the example program, discarding its text output.
                EndingResult? ending = Program.Play(gc, s => { });

                Assert.NotNull(ending);
                Assert.True(gc.IsGameOver);
                // A finished game offers no activations and no next state.
                Assert.Empty(gc.CurrentActivations);
                Assert.False(gc.IsReadyToEnterNextState);
            }
        }

        [Fact]
        public void ALockedDieCannotMove()
        {
            var gc = Start(1);
            PlayUntil(gc, () => PlacingDiceOn(gc, c => c.ChallengeBoxControllers.Any(b => b.IsArmor)));
            var armor = gc.ActiveChallengeBoxesForCurrentChallenge.First(b => b.IsArmor);
            // Cover must fill the armor box completely before the lock can be checked.
            Assert.True(Cover(gc, armor));
            var other = gc.FindActivations<ChallengeBoxActivation>(a => !a.ChallengeBoxController.IsArmor && gc.DiceInDicePools.Any(a.IsValidDiePlacement)).First();
            // Places one die on another box; afterwards a die in the armor box reports
            // LockedInArmorBox and cannot be removed from it.
            other.PlaceDie(gc.DiceInDicePools.First(other.IsValidDiePlacement));
            other.Proceed();

            Die inArmor = armor.Dice.First();
            Assert.Equal(CannotMoveDieReason.LockedInArmorBox, gc.IsDieMovable(inArmor));
            Assert.False(Only<ChallengeBoxActivation>(gc, a => a.ChallengeBoxController == armor).IsValidDieRemoval(inArmor));

            Die inPool = gc.DiceInDicePools.First();
            // Locking a pool die through an effect gives LockedByEffect, and no box accepts it.
            gc.SetDieIsLocked(gc.CurrentStateController, inPool, true);
            Assert.Equal(CannotMoveDieReason.LockedByEffect, gc.IsDieMovable(inPool));
            Assert.DoesNotContain(gc.FindActivations<ChallengeBoxActivation>(), a => a.IsValidDiePlacement(inPool));
        }

        [Fact]
        public void DamageIsSplitBetweenTwoHeroesWhoChooseWhoTakesTheOddWound()
        {
            var gc = Start(1, "Warrior", "Mage");
            // Three wounds split between two heroes give one each, and the chosen hero takes the
            // odd one: 1 for the first hero and 2 for the second.
            gc.TakeDamage(gc.CurrentStateController, 3, TakeDamageReason.SufferingConsequences);
            var select = Only<SelectCardActivation>(gc, a => a.SelectCardReason == SelectCardsReason.HeroToTakeExtraDamage);
            select.GiveInfo(gc.TwoPlayerHero);
            select.Proceed();

            Assert.Equal(1, gc.OnePlayerHero.Wounds);
            Assert.Equal(2, gc.TwoPlayerHero.Wounds);
        }

        [Fact]
        public void TimeIsSpentFromTheDeckThenAsStairsTokens()
        {
            var gc = Start(1);
            CardController top = gc.Deck.TopCard;
            int time = gc.TimeRemaining;
            // Each point of time spent discards the top card of the deck.
            gc.SpendTime(gc.CurrentStateController, 1, SpendTimeReason.Effect);
            Assert.Contains(top, gc.Discard.CardControllers);
            Assert.Equal(time - 1, gc.TimeRemaining);

            // Overspending by four empties the deck and leaves 0 time, the stairs visible, one
            // stairs token and one wound on the hero.
            gc.SpendTime(gc.CurrentStateController, gc.TimeRemaining + 4, SpendTimeReason.Effect);
            Assert.True(gc.IsStairsCardVisible);
            Assert.Equal(0, gc.TimeRemaining);
            Assert.Equal(1, gc.NumberOfStairsTokens);
            Assert.Equal(1, gc.OnePlayerHero.Wounds);
        }

        [Fact]
        public void TheGameIsLostWhenAHeroFalls()
        {
            var gc = Start(1, "Warrior", "Mage");
            // Moves past the start so the damage lands in the next state.
            gc.EnterNextState();
            HeroCardController mage = gc.TwoPlayerHero;
            // Damage equal to the Mage's current health defeats that hero, which ends the game as
            // a loss for both heroes with nothing left to do.
            gc.TakeDamage(gc.CurrentStateController, mage.CurrentHealth, TakeDamageReason.Effect, mage);

            Assert.True(gc.IsGameOver);
            Assert.Equal(EndingResult.LoseHeroesDefeated, gc.Game.GameOverEndingResult);
            Assert.Empty(gc.CurrentActivations);
            Assert.False(gc.IsReadyToEnterNextState);
        }
    }
}
