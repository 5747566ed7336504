/*
 * Checks that every identifier the engine and front end name resolves to a complete definition in
 * the definition cache, and that games built from those definitions have the expected shape. Each
 * test runs its code through CaptureErrors, which collects everything logged to Log.ErrorDelegate
 * and requires the list to be empty, so a missing definition fails the test even when the cache
 * only logs it. Games are built directly from Game and GameController, with one or two heroes,
 * base and Forest of Shadows decks, and an optional per-hero Checklist. The last test pins the two
 * ways a lookup reports an unknown identifier: a null result with a logged error, or a thrown
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using Xunit;

namespace OneDeckDungeon.Tests
{
    [Collection("Definitions")] // the engine's definition cache is not safe to fill from two threads at once
    public class DefinitionTests
    {
        // Identifiers that only the front end names (002_Assets GameConstants); the rest come from the engine's Constants.
        static readonly string[] Potions = { "Healing", "Cure", "Aid", "Antidote", "Fortune", "Rewind" };
        /// <summary>
        /// The order matters: the checklist test compares these sequences element by element.
        /// </summary>
        static readonly string[] Focuses = { "Basic", "Healing", "Combat", "Dungeon" };
        static readonly string[] BasicSkills = { "ForceBolt", "Precision", "TrueStrike", "Ingenuity" };

        /// <summary>
        /// Runs the action with a handler attached to the engine's error log and returns every
        /// message it received. The finally block detaches the handler even when an assertion
        /// inside the action throws, so no later test collects this test's list.
        /// </summary>
        static List<string> CaptureErrors(Action action)
        {
            var errors = new List<string>();
            Action<string> handler = errors.Add;
            Log.ErrorDelegate += handler;
            try { action(); }
            finally { Log.ErrorDelegate -= handler; }
            return errors;
        }

        [Fact]
        public void EveryIdentifierTheCodeNamesResolves()
        {
            var errors = CaptureErrors(() =>
            {
                // Both sides of each hero card, one-player and two-player, need positive health, a
                // non-zero die total across Strength, Agility and Magic, and an innate skill that
                // was found.
                foreach (var id in Constants.CanonicalHeroIdentifiers)
                {
                    var hero = DefinitionCache.GetHeroCardDefinition(id);
                    Assert.True(hero != null, id);
                    foreach (var side in new[] { hero.HeroCardSideOnePlayer, hero.HeroCardSideTwoPlayers })
                    {
                        Assert.True(side.Health > 0 && side.Strength + side.Agility + side.Magic > 0, id);
                        Assert.True(side.InnateSkillDefinition.WasDefinitionFound, id);
                    }
                    // An empty list of encounter types would leave the heroic feat with nothing to
                    // apply to.
                    Assert.NotEmpty(hero.HeroicFeatDefinition.EncounterTypes);
                }

                foreach (var id in Constants.CanonicalDungeonIdentifiers)
                {
                    var dungeon = DefinitionCache.GetDungeonCardDefinition(id);
                    Assert.True(dungeon != null, id);
                    // A dungeon must define exactly one floor per floor number, up to the last
                    // floor.
                    Assert.Equal(Constants.LastDungeonFloorNumber, dungeon.DungeonFloorDefinitions.Count());
                    Assert.True(dungeon.BossDefinition.Health > 0 && dungeon.BossDefinition.ChallengeBoxDefinitions.Any(), id);
                    // Assert.Same, not Equal: looking the boss up by dungeon and boss identifier
                    // must return the very instance the dungeon card already holds.
                    Assert.Same(dungeon.BossDefinition, DefinitionCache.GetBossDefinition(id, dungeon.BossDefinition.Identifier));
                }

                foreach (var id in Constants.CanonicalEncounterIdentifiers)
                {
                    var encounter = DefinitionCache.GetEncounterCardDefinition(id);
                    Assert.True(encounter != null, id);
                    Assert.True(encounter.ChallengeDefinition.WasDefinitionFound, id);
                    Assert.True(encounter.ExperiencePoints >= Constants.MinimumEncounterCardExperiencePoints, id);
                    Assert.NotEmpty(encounter.Items);
                    // An encounter rewards either a skill or a potion, and only the one that
                    // HasSkillReward selects has to resolve.
                    Assert.True(encounter.HasSkillReward ? encounter.SkillDefinition.WasDefinitionFound : encounter.PotionDefinition.WasDefinitionFound, id);
                    // Foes need challenge boxes; any other encounter is a peril, and each of its
                    // two options needs its own challenge box.
                    if (encounter.IsFoe)
                    {
                        Assert.NotEmpty(encounter.FoeDefinition.ChallengeBoxDefinitions);
                    }
                    else
                    {
                        Assert.NotNull(encounter.PerilDefinition.PerilOptionOneDefinition.ChallengeBoxDefinition);
                        Assert.NotNull(encounter.PerilDefinition.PerilOptionTwoDefinition.ChallengeBoxDefinition);
                    }
                }

                foreach (var id in Potions)
                {
                    var potion = DefinitionCache.GetPotionDefinition(id);
                    Assert.True(potion.WasDefinitionFound, id);
                }

                // Every level from minimum to maximum must load with its own number. Only the top
                // level may have no experience threshold, since there is no level beyond it.
                for (int n = Constants.MinimumHeroLevelNumber; n <= Constants.MaximumHeroLevelNumber; n++)
                {
                    var level = DefinitionCache.GetLevelDefinition(n);
                    Assert.True(level.WasDefinitionFound && level.LevelNumber == n, "Level" + n);
                    Assert.True(n == Constants.MaximumHeroLevelNumber || level.ExperienceToLevelUp > 0, "Level" + n);
                }

                var checklist = DefinitionCache.GetChecklistDefinition(Constants.MasterChecklistIdentifier);
                // Assert.Equal on sequences also pins the order of the focuses and basic skills in
                // the master checklist, and exactly one focus, "Basic", may be marked basic.
                Assert.Equal(Focuses, checklist.FocusDefinitions.Select(f => f.Identifier));
                Assert.True(checklist.FocusDefinitions.Single(f => f.IsBasic).Identifier == "Basic");
                Assert.Equal(BasicSkills, checklist.BasicSkillCardDefinitions.Select(b => b.Identifier));
                Assert.All(checklist.BasicSkillCardDefinitions, b => Assert.True(b.SkillDefinition.WasDefinitionFound, b.Identifier));
            });
            Assert.Empty(errors);

            // Every heroic feat and effect class type names a controller: games with each hero and each deck make them all without a generic fallback.
            var warnings = new List<string>();
            Action<string> warn = warnings.Add;
            Log.WarningDelegate += warn;
            try
            {
                // Building the controller is enough to create the controllers for every heroic
                // feat and effect; the test then checks that none of the warnings says a class is
                // missing.
                foreach (var deckType in new[] { DeckType.BaseGame, DeckType.ForestOfShadows })
                {
                    foreach (var id in Constants.CanonicalHeroIdentifiers)
                    {
                        new GameController(new Game("DragonsCave", new[] { id }, Potions, 1, deckTypes: new[] { deckType }));
                    }
                }
            }
            finally { Log.WarningDelegate -= warn; }
            Assert.DoesNotContain(warnings, w => w.Contains("No class exists"));
        }

        [Fact]
        public void GameIsBuiltForOneAndTwoHeroesInEveryDungeon()
        {
            var errors = CaptureErrors(() =>
            {
                foreach (var dungeon in Constants.CanonicalDungeonIdentifiers)
                {
                    // One hero plays the one-player side and two heroes play the two-player side,
                    // so CardSide must equal the number of heroes: 1 for the Warrior, 2 for both
                    // the Mage and the Rogue.
                    foreach (var heroes in new[] { new[] { "Warrior" }, new[] { "Mage", "Rogue" } })
                    {
                        var game = new Game(dungeon, heroes, Constants.CanonicalInitialPotionIdentifiers, 1);
                        Assert.Equal(heroes, game.HeroCards.Select(h => h.Identifier));
                        Assert.All(game.HeroCards, h => Assert.Equal(heroes.Length, h.CardSide));
                        Assert.All(game.HeroCards, h => Assert.NotNull(h.InnateSkill.Effect));
                        Assert.Equal(dungeon, game.DungeonCard.Identifier);
                        Assert.Equal(Constants.LastDungeonFloorNumber, game.DungeonCard.DungeonFloors.Count());
                        Assert.NotNull(game.DungeonCard.Boss);
                        Assert.Equal(Constants.NumberOfEncounterCardsInGame, game.EncounterCards.Count());
                        Assert.Equal(Constants.NumberOfFoeCardsInGame, game.EncounterCards.Count(e => e.EncounterCardDefinition.IsFoe));
                        // The deck holds every encounter card plus the stairs card, hence the
                        // extra one.
                        Assert.Equal(Constants.NumberOfEncounterCardsInGame + 1, game.Deck.Cards.Count());
                        Assert.Contains(game.StairsCard, game.Deck.Cards);
                        Assert.Equal(Constants.MaximumHeroLevelNumber, game.Levels.Count());
                        Assert.Equal(Constants.CanonicalInitialPotionIdentifiers, game.InitialPotions.Select(p => p.Identifier));
                    }
                }

                // With only the Forest of Shadows deck, the game uses exactly that deck's
                // encounter list.
                var forest = new Game("TheMudlands", new[] { "Druid" }, new[] { Constants.InitialCurePotionIdentifier }, 1, Difficulty.Veteran, null, new[] { DeckType.ForestOfShadows });
                Assert.Equal(Constants.CanonicalEncounterIdentifiersForestOfShadows.Length, forest.EncounterCards.Count());
                Assert.True(forest.IsForestOfShadowsMode);
                // Mixing both decks must still give at least half the usual number of encounter
                // cards.
                var hybrid = new Game("DragonsCave", new[] { "Archer" }, Constants.CanonicalInitialPotionIdentifiers, 1, Difficulty.Veteran, null, new[] { DeckType.BaseGame, DeckType.ForestOfShadows });
                Assert.True(hybrid.EncounterCards.Count() >= Constants.NumberOfEncounterCardsInGame / 2);
            });
            Assert.Empty(errors);
        }

        [Fact]
        public void GameIsBuiltWithACampaignChecklist()
        {
            // Checking every unchecked box of every talent unlocks them all, so the chosen Combat
            // focus can give the Archer its talent skills, "Cleave" among them.
            var checklist = new Checklist();
            foreach (var talent in checklist.Focuses.SelectMany(f => f.Talents))
            {
                checklist.CheckCheckboxes(talent, CheckboxColor.Red, talent.NumberOfUncheckedCheckboxes);
            }
            checklist.SetChosenFocus("Combat");
            checklist.SetChosenBasicSkill("ForceBolt");

            // Passing a checklist keyed by hero identifier is what makes the game use checklists
            // and take the basic skill and talents from it.
            var game = new Game("DragonsCave", new[] { "Archer" }, Constants.CanonicalInitialPotionIdentifiers, 1, Difficulty.Veteran,
                                new Dictionary<string, Checklist> { { "Archer", checklist } });

            var hero = game.HeroCards.Single();
            Assert.True(game.IsUsingChecklists);
            Assert.Equal("ForceBolt", hero.BasicSkill.Identifier);
            Assert.Contains(hero.TalentSkills, s => s.Identifier == "Cleave");
        }

        [Fact]
        public void UnknownIdentifierIsReportedAsTheLoaderSays()
        {
            HeroCardDefinition hero = null;
            // An unknown hero returns null and only logs the loader's message, so the error has to
            // be captured rather than caught.
            var errors = CaptureErrors(() => hero = DefinitionCache.GetHeroCardDefinition("NoSuchHero"));
            Assert.Null(hero);
            Assert.Contains("Could not load definition with identifier: NoSuchHero", errors);

            // An unknown effect throws instead, with its own message.
            var thrown = Assert.Throws<Exception>(() => DefinitionCache.GetEffectDefinition("NoSuchEffect"));
            Assert.Equal("GetEffectDefinition could not find identifier: NoSuchEffect", thrown.Message);
        }
    }
}
