/*
 * Turns engine actions and end-of-game results into achievement awards, leaderboard entries and
 * local statistics, built on the SocialHelper base class. Each Check method inspects one engine
 * action object and awards or counts something at once. RecordEndGame runs on a finished game and
 * gathers win or loss results into lists. It sends achievements and leaderboard entries only when
 * the player is authenticated, but always increments local stats and then saves them. The static
 * _SuperSwarmEarned flag is set in CheckSufferConsequencesAction and awarded and cleared in
 * CheckChangeStateAction, so those two must run in that order for the award to land. The override
 * methods at the end pair the internal achievement and leaderboard IDs with Google Play keys and
 * Steam leaderboard numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.View;
using Handelabra;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// Apart from the three mapping overrides, every member is static, so the award flag and any
    /// base-class state reached through these methods are shared by all callers.
    /// </summary>
    public class ODDSocialHelper : SocialHelper
    {
        #region Achievement ID Constants

        /// <summary>
        /// Prefixes are joined with an identifier or enum name to build per-hero, per-dungeon,
        /// per-difficulty and per-item IDs. For example, "Win_" plus hero identifier "Mage" gives
        /// "Win_Mage", which is the exact key registered in AddGooglePlayAchievementMappings.
        /// </summary>
        public const string Achievement_Win_Prefix = "Win_";
        public const string Achievement_Defeat_Prefix = "Defeat_";
        public const string Achievement_Difficulty_Prefix = "Difficulty_";
        public const string Achievement_Specialist_Prefix = "Specialist_";

        /// <summary>
        /// Fixed IDs used without any suffix; a new one must also be added to the Google Play
        /// mappings below to appear there.
        /// </summary>
        public const string Achievement_ThreeDotFearless = "ThreeDotFearless";
        public const string Achievement_NoPotion = "NoPotion";
        public const string Achievement_NoItemClaimed = "NoItemClaimed";
        public const string Achievement_NoSkillClaimed = "NoSkillClaimed";
        public const string Achievement_LevelTwo = "LevelTwo";
        public const string Achievement_Specialist_Free = "Specialist_Free";
        public const string Achievement_MaxLevel = "MaxLevel";
        public const string Achievement_SuperSwarm = "SuperSwarm";
        public const string Achievement_MaximumFlee = "MaximumFlee";
        public const string Achievement_LoseToFlames = "LoseToFlames";
        public const string Achievement_LoseToDrain = "LoseToDrain";
        public const string Achievement_CompleteChecklist = "CompleteChecklist";
        public const string Achievement_CompleteCoreChecklists = "CompleteCoreChecklists";
        public const string Achievement_DefeatEveryCoreEncounter = "DefeatEveryCoreEncounter";
        public const string Achievement_LearnEveryCoreSkill = "LearnEveryCoreSkill";
        public const string Achievement_NoDamageBoss = "NoDamageBoss";
        public const string Achievement_NoTwoXP = "NoTwoXP";
        public const string Achievement_CoverEveryBox = "CoverEveryBox";
        public const string Achievement_CoverBadRoll = "CoverBadRoll";

        /// <summary>
        /// These are only added in RecordEndGame, when a campaign game ends in a boss win and the
        /// campaign reports itself over.
        /// </summary>
        public const string Achievement_CoreCampaignWin = "CoreCampaignWin";
        public const string Achievement_CampaignWinMinimum = "CampaignWinMinimum";
        public const string Achievement_CampaignWinFearless = "CampaignWinFearless";

        /// <summary>
        /// The DefeatEvery and LearnEvery IDs double as names of progress sets, chosen by
        /// GetEncounterDefeatedKey and GetSkillLearnedKey for encounters whose expansion identifier
        /// is "ForestOfShadows".
        /// </summary>
        public const string Achievement_DefeatEveryForestEncounter = "DefeatEveryForestEncounter";
        public const string Achievement_LearnEveryForestSkill = "LearnEveryForestSkill";
        public const string Achievement_ForestCampaignWin = "ForestCampaignWin";
        public const string Achievement_CompleteForestChecklists = "CompleteForestChecklists";

        public const string Achievement_WinHybridDeck = "WinHybridDeck";
        public const string Achievement_LoseToPoisonTokens = "LoseToPoisonTokens";
        public const string Achievement_LoseToPoisonSnap = "LoseToPoisonSnap";

        public const string Achievement_ExileDice = "ExileDice";

        #endregion
        #region Stat ID Constants

        /// <summary>
        /// Roll_ is followed by a die face value from RecordDieRoll, e.g. "Roll_4". Wins_ and
        /// Losses_ are followed by a hero or dungeon identifier.
        /// </summary>
        public const string Stat_Roll_Prefix = "Roll_";
        public const string Stat_Wins_Prefix = "Wins_";
        public const string Stat_Losses_Prefix = "Losses_";

        /// <summary>
        /// These stats grow by the amount carried in the action, not by one per call; see
        /// CheckGainExperiencePointsAction, CheckTakeDamageAction and CheckSpendTimeAction.
        /// </summary>
        public const string Stat_GainXP = "GainXP";
        public const string Stat_EncountersSurvived = "EncountersSurvived";
        public const string Stat_DamageTaken = "DamageTaken";
        public const string Stat_TimeSpent = "TimeSpent";

        #endregion
        #region Leaderboard ID Constants

        /// <summary>
        /// Followed by a Difficulty enum name, so a casual win on Veteran targets "Casual_Veteran".
        /// </summary>
        public const string Leaderboard_Casual_Prefix = "Casual_";
        public const string Leaderboard_Campaign_Prefix = "Campaign_";

        #endregion

        /// <summary>
        /// Games whose SavedAchievementSupportVersion is below this value are ignored by the
        /// recording and Check methods that test it, so a game saved with version 0 earns and
        /// counts nothing.
        /// </summary>
        public const int InitialAchievementSupportVersion = 1;

        /// <summary>
        /// Display titles for local stats, keyed by stat ID. The roll keys are built from the
        /// prefix, so "Roll_" plus "6" maps to "6s Rolled". Wins_ and Losses_ stats have no entry
        /// here.
        /// </summary>
        public static Dictionary<string, string> StatTitles = new Dictionary<string, string>()
        {
            { Stat_GainXP, "XP Gained" },
            { Stat_EncountersSurvived, "Encounters Survived" },
            { Stat_DamageTaken, "Damage Taken" },
            { Stat_TimeSpent, "Time Spent" },

            { Stat_Roll_Prefix + "1", "1s Rolled" },
            { Stat_Roll_Prefix + "2", "2s Rolled" },
            { Stat_Roll_Prefix + "3", "3s Rolled" },
            { Stat_Roll_Prefix + "4", "4s Rolled" },
            { Stat_Roll_Prefix + "5", "5s Rolled" },
            { Stat_Roll_Prefix + "6", "6s Rolled" },
        };

        #region Game Events

        /// <summary>
        /// Set by CheckSufferConsequencesAction when a Swarm foe's dynamic box is covered with four
        /// doors open. It is consumed at the next ClaimLoot state change. Being static, it stays
        /// set across games until that state change happens.
        /// </summary>
        private static bool _SuperSwarmEarned = false;

        /// <summary>
        /// Builds the lists of achievements, leaderboards and stats for a game. A boss win fills
        /// all three; any other ending fills only loss stats. It then sends or records them. The
        /// campaign argument is null for a casual game.
        /// </summary>
        public static void RecordEndGame(GameController game, Campaign campaign)
        {
            // _initialized comes from the base class. Returning here skips even the local stats
            // and SaveStats.
            if (!_initialized)
            {
                Debug.LogError("SocialHelper.RecordEndGame called before initialization!");
                return;
            }

            // Checked before any list is built, so an old-version game records nothing at all.
            if (game.Game.SavedAchievementSupportVersion < InitialAchievementSupportVersion)
            {
                Debug.LogWarning("Game version is too old for stats and achievements.");
                return;
            }

            Debug.Log("RecordEndGame: " + game.GameOverEndingResult);

            // Results are collected first and sent afterwards so a single authentication check
            // decides whether any cloud calls are made.
            List<string> achievementsEarned = new List<string>();
            List<string> leaderboardsToIncrement = new List<string>();
            List<string> statsToIncrement = new List<string>();

            // If the game is not over, every list stays empty and only SaveStats runs at the end.
            if (game.IsGameOver)
            {
                // Only WinBossDefeated counts as a win. Every other ending result, whatever its
                // cause, goes to the loss branch.
                if (game.GameOverEndingResult == EndingResult.WinBossDefeated)
                {
                    // Calculate Win statistics.
                    foreach (var hero in game.HeroCardControllers)
                    {
                        // Each hero earns both a "Win_" achievement and a "Wins_" stat under the
                        // same identifier, e.g. "Win_Rogue" and "Wins_Rogue".
                        string achievemnet = Achievement_Win_Prefix + hero.Identifier;
                        achievementsEarned.Add(achievemnet);

                        string stat = Stat_Wins_Prefix + hero.Identifier;
                        statsToIncrement.Add(stat);
                    }

                    // The dungeon gets the same pair of entries under its own identifier, using
                    // the Defeat_ prefix for the achievement.
                    string dungeonAchievement = Achievement_Defeat_Prefix + game.DungeonCardController.Identifier;
                    achievementsEarned.Add(dungeonAchievement);

                    string dungeonStat = Stat_Wins_Prefix + game.DungeonCardController.Identifier;
                    statsToIncrement.Add(dungeonStat);

                    // Casual wins add one to the leaderboard for the game's difficulty. Campaign
                    // games never touch the casual boards.
                    if (campaign == null)
                    {
                        string leaderboardID = Leaderboard_Casual_Prefix + game.Game.Difficulty;
                        leaderboardsToIncrement.Add(leaderboardID);
                    }
                    else
                    {
                        // Campaign achievements are only checked on the game that finishes the
                        // campaign. Earlier campaign wins only record the per-game entries above.
                        if (campaign.IsCampaignOver)
                        {
                            // The core test runs first, so at most one of the two campaign-win
                            // achievements is added. A campaign whose conquered dungeons pass
                            // neither test earns neither.
                            if (GameConstants.CoreGameDungeons.ContainsAll(campaign.ConqueredDungeonIdentifiers))
                                achievementsEarned.Add(Achievement_CoreCampaignWin);
                            else if (GameConstants.ForestOfShadowsDungeons.ContainsAll(campaign.ConqueredDungeonIdentifiers))
                                achievementsEarned.Add(Achievement_ForestCampaignWin);

                            if (campaign.LowestDifficulty == Difficulty.Fearless)
                                achievementsEarned.Add(Achievement_CampaignWinFearless);

                            // Only an exact count of 5 games earns this one; 4 or 6 games do not.
                            if (campaign.NumberOfGames == 5)
                                achievementsEarned.Add(Achievement_CampaignWinMinimum);

                            // Unlike the casual board, the campaign board is posted immediately
                            // with the game count as the score. For example, a campaign with
                            // lowest difficulty Veteran finished in 7 games posts 7 to
                            // "Campaign_Veteran".
                            if (IsAuthenticated())
                            {
                                string campaignLeaderboardID = Leaderboard_Campaign_Prefix + campaign.LowestDifficulty;
                                SocialHelper.RecordLeaderboardScore(campaignLeaderboardID, campaign.NumberOfGames);
                            }
                        }
                    }

                    // Calculate difficulty awards.
                    if (game.Game.Difficulty >= Difficulty.Veteran)
                    {
                        // The >= comparisons make the awards cumulative: a Fearless win adds both
                        // "Difficulty_Veteran" and "Difficulty_Fearless".
                        string twoDotAchievement = Achievement_Difficulty_Prefix + Difficulty.Veteran;
                        achievementsEarned.Add(twoDotAchievement);
                    }
                    if (game.Game.Difficulty >= Difficulty.Fearless)
                    {
                        string threeDotAchievement = Achievement_Difficulty_Prefix + Difficulty.Fearless;
                        achievementsEarned.Add(threeDotAchievement);

                        // ThreeDotFearless needs all three conditions: the dungeon difficulty is
                        // at least Hard, checklists are off, and the game is a casual one (no
                        // campaign).
                        if (game.DungeonCardController.DungeonDifficulty >= DungeonDifficulty.Hard &&
                            !game.Game.IsUsingChecklists && campaign == null)
                        {
                            achievementsEarned.Add(Achievement_ThreeDotFearless);
                        }
                    }

                    // Calculate No Boss Damage
                    if (game.GetTotalAmountOfDamageTakenByHeroesDuringBossFight() == 0)
                        achievementsEarned.Add(Achievement_NoDamageBoss);

                    // Calculate No Potions
                    if (game.Journal.FindUsePotionEntries(null).Count() == 0)
                        achievementsEarned.Add(Achievement_NoPotion);

                    // Calculate No Gear
                    if (game.HeroCardControllers.All(h => h.NumberOfItems == 0))
                        achievementsEarned.Add(Achievement_NoItemClaimed);

                    // Calculate No Skill Cards
                    if (game.HeroCardControllers.All(h => h.NumberOfGainedSkills == 0))
                        achievementsEarned.Add(Achievement_NoSkillClaimed);

                    // Calculate Level Two
                    if (game.CurrentLevelNumber <= 2)
                        achievementsEarned.Add(Achievement_LevelTwo);

                    // Calculate No Two-XP Encounters Faced
                    if (!game.HasEnteredRoomThisGame(e => e.ExperiencePoints <= 2))
                        achievementsEarned.Add(Achievement_NoTwoXP);

                    // Calculate Specialist
                    for (Item i = Item.Strength; i <= Item.Magic; i++)
                    {
                        // For each item kind from Strength to Magic, every card in every hero's
                        // item location must list that item. A hero with no items passes this
                        // test, because All on an empty collection is true.
                        if (game.HeroCardControllers.All(
                            h => h.ItemLocation.CardControllers.All(
                                c => c.ToEncounter().Items.Contains(i))))
                        {
                            // Skills must be non-encounter cards, free, or cost this item's die
                            // type. The int casts compare the two enums by number, and a null
                            // CostDieType never matches.
                            if (game.HeroCardControllers.All(
                                h => h.SkillLocation.CardControllers.All(
                                    c => !c.IsEncounter || c.ToEncounter().SkillController.IsFree ||
                                    (int?)c.ToEncounter().SkillController.CostDieType == (int)i)))
                            {

                                // Any use of a skill whose cost die type is some other kind
                                // disqualifies this item kind. Uses of skills with no cost die
                                // type are ignored here.
                                var negativeSpecialistColor = game.Journal.FindUseSkillEntries(
                                    e => e.SkillUsed != null &&
                                    e.SkillUsed.CostDieType.HasValue &&
                                    (int?)e.SkillUsed.CostDieType != (int)i);
                                if (negativeSpecialistColor.Count() == 0)
                                {
                                    var positiveSpecialistColor = game.Journal.FindUseSkillEntries(
                                        e => e.SkillUsed != null &&
                                        (int?)e.SkillUsed.CostDieType == (int)i);
                                    // At least one use of a skill paid with this die type is also
                                    // required, so a run that used no paid skills cannot earn a
                                    // Specialist_ award and only qualifies for the free variant
                                    // below.
                                    if (positiveSpecialistColor.Count() > 0)
                                    {
                                        // The enum name forms the ID, e.g. Item.Agility gives
                                        // "Specialist_Agility", which matches the mapping list.
                                        string achievemnet = Achievement_Specialist_Prefix + i;
                                        achievementsEarned.Add(achievemnet);
                                    }
                                }
                            }
                        }
                    }

                    // Calculate Specialist (Free)
                    if (game.HeroCardControllers.All(
                        h => h.SkillLocation.CardControllers.All(
                            c => !c.IsEncounter || c.ToEncounter().SkillController.IsFree)))
                    {
                        // Every hero's skills must be free or non-encounter cards, and the journal
                        // must show no use of any skill with a cost die type.
                        var paidSkillsUsed = game.Journal.FindUseSkillEntries(
                                            e => e.SkillUsed != null &&
                                            e.SkillUsed.CostDieType.HasValue);
                        if (paidSkillsUsed.Count() == 0)
                            achievementsEarned.Add(Achievement_Specialist_Free);
                    }

                    // Calculate Hybrid Deck
                    if (game.IsHybridDeck)
                        achievementsEarned.Add(Achievement_WinHybridDeck);
                }
                else
                {
                    // Calculate Loss statistics.
                    foreach (var hero in game.HeroCardControllers)
                    {
                        // Losses mirror the win stats: one "Losses_" entry for each hero and one
                        // for the dungeon. No achievements are added on a loss here.
                        string stat = Stat_Losses_Prefix + hero.Identifier;
                        statsToIncrement.Add(stat);
                    }

                    string dungeonStat = Stat_Losses_Prefix + game.DungeonCardController.Identifier;
                    statsToIncrement.Add(dungeonStat);
                }
            }

            // Record data in cloud service.
            if (IsAuthenticated())
            {
                // Achievements and casual leaderboard increments are dropped if the player is not
                // authenticated. Stats below are recorded either way.
                foreach (var achievementID in achievementsEarned)
                    AwardAchievement(achievementID);
                foreach (var leaderboardID in leaderboardsToIncrement)
                    IncrementLeaderboard(leaderboardID, 1);
            }

            // Record data locally.
            foreach (var statID in statsToIncrement)
                IncrementStat(statID, 1);

            // Runs after all increments, so the stats are persisted in one save at the end.
            SaveStats();
        }

        /// <summary>
        /// Counts an abandoned game as a loss for each hero card and for the dungeon card. It works
        /// from the saved Game model rather than a controller and awards no achievements.
        /// </summary>
        public static void RecordAbandonedGame(Game game)
        {
            if (game.SavedAchievementSupportVersion < InitialAchievementSupportVersion)
            {
                Debug.LogWarning("Game version is too old for stats and achievements.");
                return;
            }

            // Record Loss stats.
            foreach (var hero in game.HeroCards)
            {
                string stat = Stat_Losses_Prefix + hero.Identifier;
                IncrementStat(stat, 1);
            }

            string dungeonStat = Stat_Losses_Prefix + game.DungeonCard.Identifier;
            IncrementStat(dungeonStat, 1);
        }

        /// <summary>
        /// Returns null for any expansion identifier other than "BaseGame" or "ForestOfShadows".
        /// Every caller treats null as "not tracked".
        /// </summary>
        public static string GetEncounterDefeatedKey(EncounterCardController encounter)
        {
            string achievementKey = null;
            if (encounter.ExpansionIdentifier == "BaseGame")
            {
                achievementKey = Achievement_DefeatEveryCoreEncounter;
            }
            else if (encounter.ExpansionIdentifier == "ForestOfShadows")
            {
                achievementKey = Achievement_DefeatEveryForestEncounter;
            }

            return achievementKey;
        }

        /// <summary>
        /// Looks up the encounter's identifier in the progress set for its expansion. Untracked
        /// expansions report false.
        /// </summary>
        public static bool HasEncounterBeenDefeated(EncounterCardController encounter)
        {
            string achievementKey = GetEncounterDefeatedKey(encounter);
            if (achievementKey != null)
            {
                HashSet<string> cardsDefeated = GetProgressHashset(achievementKey);
                return cardsDefeated.Contains(encounter.Identifier);
            }

            return false;
        }

        /// <summary>
        /// Same expansion switch as GetEncounterDefeatedKey, but it selects the learned-skill
        /// progress set.
        /// </summary>
        public static string GetSkillLearnedKey(EncounterCardController encounter)
        {
            string achievemnetKey = null;
            if (encounter.ExpansionIdentifier == "BaseGame")
            {
                achievemnetKey = Achievement_LearnEveryCoreSkill;
            }
            else if (encounter.ExpansionIdentifier == "ForestOfShadows")
            {
                achievemnetKey = Achievement_LearnEveryForestSkill;
            }

            return achievemnetKey;
        }

        /// <summary>
        /// Checks the skill's identifier, not the encounter's, so the ID stored by
        /// CheckGainSkillAction must be the skill identifier for this lookup to match.
        /// </summary>
        public static bool HasSkillBeenLearned(EncounterCardController encounter)
        {
            string achievemnetKey = GetSkillLearnedKey(encounter);
            if (achievemnetKey != null)
            {
                HashSet<string> skillsLearned = GetProgressHashset(achievemnetKey);
                return skillsLearned.Contains(encounter.SkillController.Identifier);
            }

            return false;
        }

        /// <summary>
        /// Only a change into the ClaimLoot state is handled. That change is treated as the moment
        /// an encounter was won.
        /// </summary>
        public static void CheckChangeStateAction(ChangeStateAction action)
        {
            if (action.GameController.Game.SavedAchievementSupportVersion < InitialAchievementSupportVersion)
                return;

            // Check for winning
            if (action.ToStateController.StateType == StateType.ClaimLoot)
            {
                // Completes the deferred award set in CheckSufferConsequencesAction, and clears
                // the flag so it fires once.
                if (_SuperSwarmEarned)
                {
                    SocialHelper.AwardAchievement(Achievement_SuperSwarm);
                    _SuperSwarmEarned = false;
                }

                // A null current encounter skips the progress report but still counts the
                // encounter as survived.
                EncounterCardController encounter = action.GameController.CurrentEncounterCardController;
                if (encounter != null)
                {
                    string achievementKey = GetEncounterDefeatedKey(encounter);
                    if (achievementKey != null)
                        SocialHelper.ReportHashsetProgress(achievementKey, encounter.Identifier, 44, 11);
                }

                // Adds one per ClaimLoot entry, whether or not the encounter's expansion is
                // tracked.
                SocialHelper.IncrementStat(Stat_EncountersSurvived, 1);
                return;
            }
        }

        /// <summary>
        /// The conversion action itself is the whole condition, so every such action triggers the
        /// MaxLevel award call.
        /// </summary>
        public static void CheckConvertExperienceToPotionAction(ConvertExperienceToPotionAction action)
        {
            if (action.GameController.Game.SavedAchievementSupportVersion < InitialAchievementSupportVersion)
                return;

            SocialHelper.AwardAchievement(Achievement_MaxLevel);
        }

        /// <summary>
        /// Runs before the descend action is carried out, so the door count still includes the door
        /// that will close.
        /// </summary>
        public static void CheckWillPerformDescendAction(DescendAction action)
        {
            if (action.GameController.Game.SavedAchievementSupportVersion < InitialAchievementSupportVersion)
                return;

            if (action.GameController.NumberOfOpenDoorsInDoorArea == 4)     // Will be 3 after LeaveRoomAction.
            {
                SocialHelper.AwardAchievement(Achievement_MaximumFlee);
            }
        }

        /// <summary>
        /// Adds the action's ExperiencePoints to the running total; e.g. an action granting 3 XP
        /// adds 3.
        /// </summary>
        public static void CheckGainExperiencePointsAction(GainExperiencePointsAction action)
        {
            if (action.GameController.Game.SavedAchievementSupportVersion < InitialAchievementSupportVersion)
                return;

            SocialHelper.IncrementStat(Stat_GainXP, action.ExperiencePoints);
        }

        /// <summary>
        /// The expansion is taken from the encounter that holds the skill, while the stored value
        /// is the gained skill's identifier.
        /// </summary>
        public static void CheckGainSkillAction(GainSkillAction action)
        {
            if (action.GameController.Game.SavedAchievementSupportVersion < InitialAchievementSupportVersion)
                return;

            string achievemnetKey = GetSkillLearnedKey(action.EncounterCardWithSkill);
            if (achievemnetKey != null)
            {
                SocialHelper.ReportHashsetProgress(achievemnetKey, action.SkillBeingGained.Identifier, 24, 6);
            }
        }

        /// <summary>
        /// Looks for the cause of a heroes-defeated loss. The two checks are independent, so one
        /// loss can award both an effect-based achievement and the poison-token one.
        /// </summary>
        public static void CheckGameOverAction(GameOverAction action)
        {
            if (action.GameController.Game.SavedAchievementSupportVersion < InitialAchievementSupportVersion)
                return;

            if (action.EndingResult == EndingResult.LoseHeroesDefeated)
            {
                // The controller's current state is still the state in which the loss happened
                // when this action is checked.
                StateType previousState = action.GameController.CurrentStateController.StateType;
                // Effect-based losses only count during dice placement or consequences, with a foe
                // whose effect is Flames, Drain or PoisonSnap. Other effect identifiers award
                // nothing.
                if (previousState == StateType.UseSkillsPlaceDice || previousState == StateType.SufferConsequences)
                {
                    var encounter = action.GameController.CurrentEncounterCardController;
                    if (encounter != null && encounter.IsFoe && encounter.FoeController.HasEffect)
                    {
                        var effect = encounter.FoeController.EffectController;
                        if (effect.Identifier == "Flames")
                            SocialHelper.AwardAchievement(Achievement_LoseToFlames);
                        else if (effect.Identifier == "Drain")
                            SocialHelper.AwardAchievement(Achievement_LoseToDrain);
                        else if (effect.Identifier == "PoisonSnap")
                            SocialHelper.AwardAchievement(Achievement_LoseToPoisonSnap);
                    }
                }
                // Only in Forest of Shadows mode, the most recent damage journal entry decides: a
                // FailedPoisonRoll reason means poison tokens finished the heroes.
                if (action.GameController.IsForestOfShadowsMode)
                {
                    var lastTakeDamageAction = action.GameController.Journal.FindTakeDamageJournalEntries(null).LastOrDefault();
                    if (lastTakeDamageAction != null && lastTakeDamageAction.Reason == TakeDamageReason.FailedPoisonRoll)
                    {
                        SocialHelper.AwardAchievement(Achievement_LoseToPoisonTokens);
                    }
                }
            }
        }

        /// <summary>
        /// Direct path for the Super Swarm award, checked as the hero leaves a Swarm foe's room.
        /// </summary>
        public static void CheckLeaveRoomAction(LeaveRoomAction action)
        {
            if (action.GameController.Game.SavedAchievementSupportVersion < InitialAchievementSupportVersion)
                return;

            if (action.RoomBeingLeft.IsFoe)
            {
                var foe = action.RoomBeingLeft.FoeController;
                if (foe.HasEffect && foe.EffectController.Identifier == "Swarm")
                {
                    // The Swarm foe's box with a dynamic value must be fully covered, and exactly
                    // three doors must be open at this point.
                    ChallengeBoxController dynamicBox = foe.ChallengeBoxControllers.Where(c => c.HasDynamicBoxValue).First();
                    if (dynamicBox.IsFullyCovered && action.GameController.NumberOfOpenDoorsInDoorArea == 3)
                    {
                        SocialHelper.AwardAchievement(Achievement_SuperSwarm);
                    }
                }
            }
        }

        /// <summary>
        /// Checked when the boss is revealed, so it covers every encounter challenge box met before
        /// the boss fight.
        /// </summary>
        public static void CheckRevealDungeonBossAction(RevealDungeonBossAction action)
        {
            if (action.GameController.Game.SavedAchievementSupportVersion < InitialAchievementSupportVersion)
                return;

            if (action.GameController.HaveAllEncounterChallengeBoxesBeenFullyCoveredThisGame())
            {
                SocialHelper.AwardAchievement(Achievement_CoverEveryBox);
            }
        }

        /// <summary>
        /// Adds the amount of time spent, not one per action.
        /// </summary>
        public static void CheckSpendTimeAction(SpendTimeAction action)
        {
            if (action.GameController.Game.SavedAchievementSupportVersion < InitialAchievementSupportVersion)
                return;

            SocialHelper.IncrementStat(Stat_TimeSpent, action.AmountOfTimeBeingSpent);
        }

        /// <summary>
        /// Two separate checks run here: the bad-roll cover and the deferred Super Swarm flag.
        /// </summary>
        public static void CheckSufferConsequencesAction(SufferConsequencesAction action)
        {
            if (action.GameController.Game.SavedAchievementSupportVersion < InitialAchievementSupportVersion)
                return;

            EncounterCardController encounter = action.GameController.CurrentEncounterCardController;
            // Only applies when no challenge box caused consequences against a foe, meaning every
            // box ended up satisfied.
            if (encounter != null && encounter.IsFoe && action.ChallengeBoxesCausingConsequences.Count() == 0)
            {
                bool allBoxesBad = true;
                // Uses the initial rolls for the current challenge, so it judges the dice as first
                // rolled, before any later changes.
                IEnumerable<InitialDieRollJournalEntry> diceRolls = action.GameController.GetInitialRollsForCurrentChallenge();
                IEnumerable<ChallengeBoxController> boxes = action.GameController.ActiveChallengeBoxesForCurrentChallenge;
                foreach (ChallengeBoxController box in boxes)
                {
                    // A box can be met by dice of its own type or by Heroic dice.
                    IEnumerable<int> values = diceRolls.Where(r => r.DieRolled.DieType == box.DieType || r.DieRolled.DieType == DieType.Heroic).
                        Select(r => r.DieValueAfterRoll);
                    // A multi-box compares the sum of matching rolls to its value. With a box
                    // value of 5 and rolls of 2 and 3, the sum of 5 meets it, so the roll was not
                    // bad.
                    if (box.IsMultiBox)
                    {
                        if (box.BoxValue != null && values.Sum() >= (int)box.BoxValue)
                        {
                            allBoxesBad = false;
                            break;
                        }
                    }
                    else
                    {
                        // A single box needs one matching roll at or above its value. With value 5
                        // and rolls of 2 and 3, neither qualifies. A null box value never counts
                        // as met.
                        if (values.Any(r => box.BoxValue != null && r >= (int)box.BoxValue))
                        {
                            allBoxesBad = false;
                            break;
                        }
                    }
                }

                // Stays true when no box could have been met by the first roll, or when there are
                // no active boxes at all.
                if (allBoxesBad)
                    SocialHelper.AwardAchievement(Achievement_CoverBadRoll);
            }

            // Super Swarm (Alt)
            if (encounter != null && encounter.IsFoe)
            {
                var foe = encounter.FoeController;
                // Same Swarm dynamic-box test as CheckLeaveRoomAction, but with four doors open.
                // It only sets the flag, and CheckChangeStateAction awards it at ClaimLoot.
                if (foe.HasEffect && foe.EffectController.Identifier == "Swarm")
                {
                    ChallengeBoxController dynamicBox = foe.ChallengeBoxControllers.Where(c => c.HasDynamicBoxValue).First();
                    if (dynamicBox.IsFullyCovered)
                    {
                        if (action.GameController.NumberOfOpenDoorsInDoorArea == 4)
                        {
                            _SuperSwarmEarned = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only damage of a positive amount dealt to a hero is added to the DamageTaken stat.
        /// </summary>
        public static void CheckTakeDamageAction(TakeDamageAction action)
        {
            if (action.GameController.Game.SavedAchievementSupportVersion < InitialAchievementSupportVersion)
                return;

            // Zero or negative amounts, and damage with no hero target, are not counted.
            if (action.HeroTakingDamage != null && action.AmountOfDamage > 0)
            {
                SocialHelper.IncrementStat(Stat_DamageTaken, action.AmountOfDamage);
            }
        }

        public static void CheckMoveDieAction(MoveDieAction action)
        {
            if (action.GameController.Game.SavedAchievementSupportVersion < InitialAchievementSupportVersion)
                return;

            // Poison dice are excluded. Only a move into an out-of-game location is considered.
            if (action.DieBeingMoved.DieType != DieType.Poison && action.ToLocationController.IsOutOfGame)
            {
                var dieType = action.DieBeingMoved.DieType;
                var dice = action.GameController.DiceInGame.Where((Die d) =>
                {
                    return d.DieType == dieType;
                });
                // Awarded when DiceInGame lists no die of the moved die's type at the time of the
                // check.
                if (dice.Count() == 0)
                {
                    SocialHelper.AwardAchievement(Achievement_ExileDice);
                }
            }
        }

        /// <param name="exceptHero">Identifier of a hero to exclude from non-legacy checks.</param>
        public static void CheckForCoreGameCompletedChecklists(string exceptHero)
        {
            CheckForCompletedChecklists(exceptHero, GameConstants.CoreGameHeroes, Achievement_CompleteCoreChecklists);
        }

        /// <param name="exceptHero">Identifier of a hero to exclude from non-legacy checks.</param>
        public static void CheckForForestCompletedChecklists(string exceptHero)
        {
            CheckForCompletedChecklists(exceptHero, GameConstants.ForestOfShadowsHeroes, Achievement_CompleteForestChecklists);
        }

        /// <summary>
        /// Counts heroes whose checklist is done and reports that count as achievement progress.
        /// </summary>
        private static void CheckForCompletedChecklists(string exceptHero, IEnumerable<string> heroList, string achievementID)
        {
            // The score starts at 1 and adds one per other hero in the list that qualifies;
            // exceptHero is never loaded. With three other qualifying heroes, the reported score
            // is 4.
            int score = 1;
            foreach (var hero in heroList)
            {
                if (hero != exceptHero)
                {
                    // Both expansions read the checklist named "BaseGameChecklist" for each hero.
                    // Checklists are loaded, or created if absent, through GameSerializer.
                    var otherChecklist = GameSerializer.LoadOrCreateChecklist(hero, "BaseGameChecklist");
                    var allNonLegacyFocusesComplete = otherChecklist.Focuses.All((focus) =>
                    {
                        // Focuses that DLCHelper reports as not playable are treated as complete,
                        // so they never block a hero from counting.
                        bool focusIsUsableInCampaign = DLCHelper.IsFocusPlayable(focus.Identifier);
                        return focus.IsComplete || !focusIsUsableInCampaign;
                    });

                    // A hero with a prestige count above zero counts even if some playable focus
                    // is unfinished.
                    if (allNonLegacyFocusesComplete || otherChecklist.PrestigeCount > 0)
                    {
                        ++score;
                    }
                }
            }

            SocialHelper.IncrementAchievement(achievementID, score, 5, 1);
        }

        /// <summary>
        /// A null activation skips the version check and the roll is still counted.
        /// </summary>
        public static void RecordDieRoll(RollDiceActivation activation, int value)
        {
            if (activation != null && activation.GameController.Game.SavedAchievementSupportVersion < InitialAchievementSupportVersion)
                return;

            // The value is appended directly, so a roll of 6 increments "Roll_6", which has a
            // title in StatTitles.
            string stat = Stat_Roll_Prefix + value;
            IncrementStat(stat, 1);
        }

        #endregion
        #region Google Play & Steam

        /// <summary>
        /// Pairs each Google Play key with an internal achievement ID built from the same constants
        /// and prefixes used when awarding. An ID not listed here has no Google Play counterpart.
        /// </summary>
        public override void AddGooglePlayAchievementMappings()
        {
            // Base Achievements
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_01", Achievement_Win_Prefix + "Archer");
            // The hero names must match hero identifiers exactly, since awards are built as "Win_"
            // plus the identifier.
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_02", Achievement_Win_Prefix + "Mage");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_03", Achievement_Win_Prefix + "Rogue");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_04", Achievement_Win_Prefix + "Paladin");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_05", Achievement_Win_Prefix + "Warrior");

            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_06", Achievement_Win_Prefix + "Fanatic");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_07", Achievement_Win_Prefix + "Caliana");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_08", Achievement_Win_Prefix + "Witch");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_09", Achievement_Win_Prefix + "Alchemist");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_10", Achievement_Win_Prefix + "Druid");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_11", Achievement_Win_Prefix + "Hunter");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_12", Achievement_Win_Prefix + "Slayer");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_13", Achievement_Win_Prefix + "Warden");

            // Dungeon names must match dungeon card identifiers, as used by "Defeat_" plus the
            // identifier in RecordEndGame.
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_14", Achievement_Defeat_Prefix + "DragonsCave");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_15", Achievement_Defeat_Prefix + "HydrasReef");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_16", Achievement_Defeat_Prefix + "LichsTomb");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_17", Achievement_Defeat_Prefix + "MinotaursMaze");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_18", Achievement_Defeat_Prefix + "YetisCavern");

            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_19", Achievement_Defeat_Prefix + "PhoenixsDen");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_20", Achievement_Defeat_Prefix + "CinderPlains");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_21", Achievement_Defeat_Prefix + "LairOfIndrax");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_22", Achievement_Defeat_Prefix + "TheMudlands");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_23", Achievement_Defeat_Prefix + "RealmOfVenom");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_24", Achievement_Defeat_Prefix + "SmolderingRuins");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_25", Achievement_Defeat_Prefix + "TheVileRoots");

            // Built from the enum the same way as in RecordEndGame, so both sides produce
            // "Difficulty_Veteran" and "Difficulty_Fearless".
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_26", Achievement_Difficulty_Prefix + Difficulty.Veteran);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_27", Achievement_Difficulty_Prefix + Difficulty.Fearless);

            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_28", Achievement_MaxLevel);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_29", Achievement_CompleteChecklist);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_30", Achievement_CompleteCoreChecklists);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_31", Achievement_DefeatEveryCoreEncounter);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_32", Achievement_LearnEveryCoreSkill);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_33", Achievement_NoDamageBoss);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_34", Achievement_CoverEveryBox);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_35", Achievement_ThreeDotFearless);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_36", Achievement_NoPotion);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_37", Achievement_NoItemClaimed);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_38", Achievement_NoSkillClaimed);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_39", Achievement_LevelTwo);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_40", Achievement_CoverBadRoll);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_41", Achievement_MaximumFlee);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_42", Achievement_SuperSwarm);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_43", Achievement_NoTwoXP);

            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_44", Achievement_LoseToFlames);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_45", Achievement_LoseToDrain);

            // These suffixes must equal the Item enum names from Strength to Magic that the
            // Specialist loop concatenates.
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_46", Achievement_Specialist_Prefix + "Strength");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_47", Achievement_Specialist_Prefix + "Agility");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_48", Achievement_Specialist_Prefix + "Magic");
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_49", Achievement_Specialist_Free);

            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_50", Achievement_DefeatEveryForestEncounter);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_51", Achievement_LearnEveryForestSkill);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_52", Achievement_CompleteForestChecklists);

            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_53", Achievement_WinHybridDeck);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_54", Achievement_LoseToPoisonTokens);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_55", Achievement_LoseToPoisonSnap);

            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_56", Achievement_ExileDice);

            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_57", Achievement_CoreCampaignWin);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_58", Achievement_CampaignWinMinimum);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_59", Achievement_CampaignWinFearless);
            AddGooglePlayMapping("GOOGLE_PLAY_ACHIEVEMENT_ID_60", Achievement_ForestCampaignWin);
        }

        /// <summary>
        /// Covers every difficulty for both the casual and campaign prefixes, matching the IDs
        /// built from game.Game.Difficulty and campaign.LowestDifficulty.
        /// </summary>
        public override void AddGooglePlayLeaderboardMappings()
        {
            AddGooglePlayMapping("GOOGLE_PLAY_LEADERBOARD_ID_01", Leaderboard_Casual_Prefix + Difficulty.Novice);
            AddGooglePlayMapping("GOOGLE_PLAY_LEADERBOARD_ID_02", Leaderboard_Casual_Prefix + Difficulty.Standard);
            AddGooglePlayMapping("GOOGLE_PLAY_LEADERBOARD_ID_03", Leaderboard_Casual_Prefix + Difficulty.Veteran);
            AddGooglePlayMapping("GOOGLE_PLAY_LEADERBOARD_ID_04", Leaderboard_Casual_Prefix + Difficulty.Fearless);
            
            AddGooglePlayMapping("GOOGLE_PLAY_LEADERBOARD_ID_05", Leaderboard_Campaign_Prefix + Difficulty.Novice);
            AddGooglePlayMapping("GOOGLE_PLAY_LEADERBOARD_ID_06", Leaderboard_Campaign_Prefix + Difficulty.Standard);
            AddGooglePlayMapping("GOOGLE_PLAY_LEADERBOARD_ID_07", Leaderboard_Campaign_Prefix + Difficulty.Veteran);
            AddGooglePlayMapping("GOOGLE_PLAY_LEADERBOARD_ID_08", Leaderboard_Campaign_Prefix + Difficulty.Fearless);
        }

        /// <summary>
        /// Fills the base-class Steam map from internal leaderboard ID to numeric Steam leaderboard
        /// ID. Indexer assignment overwrites entries, so calling this again is harmless.
        /// </summary>
        public override void AddSteamLeaderboardMappings()
        {
            _steamLeaderboardMap[Leaderboard_Casual_Prefix + Difficulty.Novice] = 2606138;
            _steamLeaderboardMap[Leaderboard_Casual_Prefix + Difficulty.Standard] = 2606139;
            _steamLeaderboardMap[Leaderboard_Casual_Prefix + Difficulty.Veteran] = 2606140;
            _steamLeaderboardMap[Leaderboard_Casual_Prefix + Difficulty.Fearless] = 2606141;

            _steamLeaderboardMap[Leaderboard_Campaign_Prefix + Difficulty.Novice] = 2650584;
            _steamLeaderboardMap[Leaderboard_Campaign_Prefix + Difficulty.Standard] = 2650585;
            _steamLeaderboardMap[Leaderboard_Campaign_Prefix + Difficulty.Veteran] = 2650586;
            _steamLeaderboardMap[Leaderboard_Campaign_Prefix + Difficulty.Fearless] = 2650587;
        }

        #endregion
    }
}
