/*
 * Builds a statistics table in two grid layouts: a header row of column titles, and a body where
 * each row is a title cell followed by one value per shown column. Configure works out the column
 * count from which value sources are shown (this game, local all-time totals, global totals), sets
 * both grids to it and writes the header. It then fills the body either straight away or, when the
 * active social platform is SteamSocial, after global stats load, showing placeholder cells and
 * setting IsLoading meanwhile. With a GameController the rows cover that game's heroes and
 * dungeon; with null they cover every playable hero and dungeon. Values come from the game's
 * journal, SocialHelper local stats, and global totals or day histories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class StatisticsPanel : MonoBehaviour
    {
        public GridLayoutGroup Grid;
        public GridLayoutGroup HeaderGrid;

        public StatisticsCell ColumnHeaderCellPrefab;
        public StatisticsCell RowHeaderCellPrefab;
        public StatisticsCell ValueCellPrefab;

        /// <summary>
        /// True from ShowLoading until the global-stats callback calls HideLoading; it is never set
        /// when rows are built directly.
        /// </summary>
        public bool IsLoading { get; private set; }

        /// <summary>
        /// Clears both grids first, so repeated calls replace the table instead of appending to it.
        /// globalHistory is the number of history entries to sum, with 0 meaning the overall global
        /// total.
        /// </summary>
        public void Configure(GameController game, bool showLocalTotal, bool showGlobalTotal, int globalHistory)
        {
            this.Grid.transform.DestroyAllChildren();
            this.HeaderGrid.transform.DestroyAllChildren();

            int numColumns = 1;
            // numRows only sizes the loading placeholder; the real rows come from AddStatRows. For
            // example, a game with two heroes adds 3 to the stat title count.
            int numRows = ODDSocialHelper.StatTitles.Count;
            if (game != null)
            {
                // Column for "This Game" value
                numColumns += 1;

                // One row each for the heroes and the dungeon
                numRows += (game.NumberOfHeroes + 1);
            }
            else
            {
                // No "This Game" column, make sure we show every playable hero / dungeon combination
                numRows += DLCHelper.AllPlayableHeroIdentifiers.Count() + DLCHelper.AllPlayableDungeonIdentifiers.Count();
            }

            if (showLocalTotal)
            {
                // Column for "All Time" value
                numColumns += 1;
            }

            if (showGlobalTotal && Social.Active is SteamSocial)
            {
                // Column for "Global" value (only if we're using SteamSocial)
                numColumns += 1;
            }
            else
            {
                // Set showGlobalTotal to false to make sure it doesn't show for the header as well (otherwise numColumns won't match)
                showGlobalTotal = false;
            }

            // Both grids use the same column count so header cells line up over the value columns.
            // For example, the global view on Steam with both totals has 3 columns: Statistic, All
            // Time, Global.
            this.Grid.constraintCount = numColumns;
            this.HeaderGrid.constraintCount = numColumns;

            AddHeaderRow(game, showLocalTotal, showGlobalTotal);

            // If we're using SteamSocial, we need to throw up a loading output first
            if (Social.Active is SteamSocial)
            {
                ShowLoading(numRows, numColumns);

                SteamSocial steam = Social.Active as SteamSocial;
                // The callback does not check success: placeholders are cleared and rows are built
                // either way, and GetGlobalStat yields 0 where no data is found.
                steam.LoadGlobalStats(globalHistory, (success) => {
                    HideLoading();
                    AddStatRows(game, showLocalTotal, showGlobalTotal, globalHistory);
                });
            }
            else
            {
                // Outside SteamSocial, showGlobalTotal is already false here, so the 0 history has
                // no visible effect.
                AddStatRows(game, showLocalTotal, showGlobalTotal, 0);
            }
        }

        /// <summary>
        /// Fills the body with numRows × numColumns placeholder cells and labels only the first one
        /// "Loading..."; the grid's column count wraps them into rows.
        /// </summary>
        private void ShowLoading(int numRows, int numColumns)
        {
            this.IsLoading = true;
            for (int row = 0; row < numRows; row++)
            {
                for (int column = 0; column < numColumns; column++)
                {
                    string message = (row == 0 && column == 0) ? "Loading..." : "...";
                    AddCell(message, ValueCellPrefab, this.Grid);
                }
            }
        }

        private void HideLoading()
        {
            this.IsLoading = false;
            // Only the body grid is cleared, so the header row built before loading stays in
            // place.
            this.Grid.transform.DestroyAllChildren();
        }

        /// <summary>
        /// Logs a tab-separated table of global roll counts, one line per day starting from today's
        /// date and going back a day per line, with the counts for faces 1 to 6 in order. numDays
        /// takes the length of the last history read.
        /// </summary>
        private void PrintDailyStats()
        {
            Debug.Log("Daily Stats!");

            StringBuilder sb = new StringBuilder();
            List<long[]> rollHistories = new List<long[]>();

            int numDays = 0;
            for (int i = 1; i <= 6; i++)
            {
                long[] history = SocialHelper.GetGlobalStatHistory("Roll_" + i);
                rollHistories.Add(history);
                numDays = history.Length;
            }

            for (int day = 0; day < numDays; day++)
            {
                DateTime date = DateTime.Now.AddDays(-day);
                sb.AppendFormat("{0}", date.ToShortDateString());

                foreach (long[] rollHistory in rollHistories)
                {
                    sb.AppendFormat("\t{0}", rollHistory[day]);
                }

                sb.AppendLine();
            }

            Debug.Log(sb.ToString());
        }

        /// <summary>
        /// Row order is fixed: win records first, then encounters survived, time spent, damage
        /// taken, and rolls of each face from 1 to 6.
        /// </summary>
        private void AddStatRows(GameController game, bool showLocalTotal, bool showGlobalTotal, int globalHistory)
        {
            // Win / loss records
            if (game != null)
            {
                // If we have a game controller we're showing the In Game stats
                // We should add a break down for each hero that was played
                foreach (HeroCardController hero in game.HeroCardControllers)
                {
                    AddWinRecordRow(hero.Identifier, game, showLocalTotal, showGlobalTotal, globalHistory);
                }

                // And we should add a break down for the dungeon (boss)
                AddWinRecordRow(game.DungeonCardController.Identifier, game, showLocalTotal, showGlobalTotal, globalHistory);
            }
            else
            {
                // If we don't have a game controller then we're showing a global view
                // We should add a break down for every possible player / dungeon pair
                foreach (string heroId in DLCHelper.AllPlayableHeroIdentifiers)
                {
                    AddWinRecordRow(heroId, game, showLocalTotal, showGlobalTotal, globalHistory);
                }

                // And we should add a break down for the dungeon (boss)
                foreach (string dungeonId in DLCHelper.AllPlayableDungeonIdentifiers)
                {
                    AddWinRecordRow(dungeonId, game, showLocalTotal, showGlobalTotal, globalHistory);
                }
            }

            AddStatRow("EncountersSurvived", game, showLocalTotal, showGlobalTotal, globalHistory);
            AddStatRow("TimeSpent", game, showLocalTotal, showGlobalTotal, globalHistory);
            AddStatRow("DamageTaken", game, showLocalTotal, showGlobalTotal, globalHistory);

            for (int i = 1; i <= 6; i++)
            {
                AddStatRow("Roll_" + i, game, showLocalTotal, showGlobalTotal, globalHistory);
            }
        }

        /// <summary>
        /// Header cells must match, in number and order, the value cells that AddStatRow and
        /// AddWinRecordRow add: title, This Game, All Time, Global.
        /// </summary>
        private void AddHeaderRow(GameController game, bool showLocalTotal, bool showGlobalTotal)
        {
            AddCell("Statistic", this.ColumnHeaderCellPrefab, this.HeaderGrid);

            if (game != null)
            {
                AddCell("This Game", this.ColumnHeaderCellPrefab, this.HeaderGrid);
            }

            if (showLocalTotal)
            {
                AddCell("All Time", this.ColumnHeaderCellPrefab, this.HeaderGrid);
            }

            if (showGlobalTotal)
            {
                AddCell("Global", this.ColumnHeaderCellPrefab, this.HeaderGrid);
            }
        }

        private void AddStatRow(string statID, GameController game, bool showLocalTotal, bool showGlobalTotal, int globalHistory)
        {
            // Each row starts with its title cell and then adds one cell per shown column in
            // header order; skipping one would shift every later cell in the grid.
            AddCell(this.GetTitleForStat(statID), this.RowHeaderCellPrefab, this.Grid);

            if (game != null)
            {
                // A null value, for a stat GetStatFromGame does not handle, formats as an empty
                // cell through string.Format.
                int? gameValue = GetStatFromGame(game, statID);
                AddCell(string.Format("{0}", gameValue), this.ValueCellPrefab, this.Grid);
            }

            if (showLocalTotal)
            {
                // A missing local stat displays as 0.
                int localTotalValue = SocialHelper.GetStat(statID) ?? 0;
                AddCell(string.Format("{0}", localTotalValue), this.ValueCellPrefab, this.Grid);
            }

            if (showGlobalTotal)
            {
                long globalTotalValue = GetGlobalStat(statID, globalHistory);
                AddCell(globalTotalValue.ToString(), this.ValueCellPrefab, this.Grid);
            }
        }

        private void AddWinRecordRow(string id, GameController game, bool showLocalTotal, bool showGlobalTotal, int globalHistory)
        {
            // The row title uses the hero's title, or for a dungeon its boss's title.
            string rowHeaderText = string.Format("{0} Record", GetTitleForHeroOrDungeon(id));

            AddCell(rowHeaderText, this.RowHeaderCellPrefab, this.Grid);

            // Stat IDs are built from the identifier, e.g. "Wins_Archer" and "Losses_Archer".
            string winStatID = "Wins_" + id;
            string looseStatID = "Losses_" + id;

            string recordText = "{0}-{1}";

            if (game != null)
            {
                // Any ending other than a boss win or the heroes' defeat shows "?".
                string gameText = "?";

                switch (game.GameOverEndingResult)
                {
                    case EndingResult.WinBossDefeated:
                        gameText = "Won";
                        break;
                    case EndingResult.LoseHeroesDefeated:
                        gameText = "Lost";
                        break;
                }

                AddCell(gameText, this.ValueCellPrefab, this.Grid);
            }

            if (showLocalTotal)
            {
                int localWin = SocialHelper.GetStat(winStatID) ?? 0;
                int localLoose = SocialHelper.GetStat(looseStatID) ?? 0;

                // Records read wins then losses, e.g. 3 wins and 2 losses give "3-2".
                string localValue = string.Format(recordText, localWin, localLoose);

                AddCell(localValue, this.ValueCellPrefab, this.Grid);
            }

            if (showGlobalTotal)
            {
                long globalWin = GetGlobalStat(winStatID, globalHistory);
                long globalLoose = GetGlobalStat(looseStatID, globalHistory);

                string globalValue = string.Format(recordText, globalWin, globalLoose);

                AddCell(globalValue, this.ValueCellPrefab, this.Grid);
            }
        }

        /// <summary>
        /// When globalHistory is 0, returns the overall global total. Otherwise it sums the first
        /// globalHistory entries of the stat's history; for example, 7 with a 30-entry history sums
        /// entries 0 to 6. A null history, or one shorter than requested, gives 0. PrintDailyStats
        /// treats entry 0 as today.
        /// </summary>
        private long GetGlobalStat(string statID, int globalHistory)
        {
            long result = 0;
            if (globalHistory == 0)
            {
                result = SocialHelper.GetGlobalStat(statID) ?? 0;
            }
            else
            {
                long[] history = SocialHelper.GetGlobalStatHistory(statID);
                if (history != null && history.Length >= globalHistory)
                {
                    result = history.Take(globalHistory).Sum();
                }
            }

            return result;
        }

        private StatisticsCell AddCell(string text, StatisticsCell prefab, GridLayoutGroup grid)
        {
            // Clones the prefab under the grid and activates it, so an inactive template prefab
            // still yields visible cells; cell order in the grid follows the order of calls.
            StatisticsCell cell = Instantiate(prefab, grid.transform);
            cell.gameObject.SetActive(true);
            cell.Configure(text);
            return cell;
        }

        private string GetTitleForStat(string statID)
        {
            // Falls back to the raw stat ID when ODDSocialHelper.StatTitles has no title for it.
            string title = statID;
            if (ODDSocialHelper.StatTitles.ContainsKey(statID))
            {
                title = ODDSocialHelper.StatTitles[statID];
            }

            return title;
        }

        private string GetTitleForHeroOrDungeon(string id)
        {
            // Heroes are checked before dungeons; an identifier matching neither shows as
            // "Unknown".
            string result = "Unknown";

            HeroCardDefinition heroDef = DefinitionCache.GetHeroCardDefinition(id);
            if (heroDef != null)
            {
                result = heroDef.Title;
            }
            else
            {
                DungeonCardDefinition dungeonDef = DefinitionCache.GetDungeonCardDefinition(id);
                if (dungeonDef != null)
                {
                    result = dungeonDef.BossDefinition.Title;
                }
            }

            return result;
        }

        /// <summary>
        /// Computes a stat from this game alone and returns null for stat IDs it does not handle.
        /// "GainXP" adds the experience points of encounters in OutOfGame to the current
        /// experience. Time spent and damage taken sum journal amounts, and damage counts only
        /// entries that name a hero.
        /// </summary>
        private int? GetStatFromGame(GameController game, string statID)
        {
            int? result = null;

            switch (statID)
            {
                case "GainXP":
                    int xpFromGame = game.OutOfGame.CardControllers.Where(c => c.IsEncounter).Select(c => c.ToEncounter().ExperiencePoints).Sum();
                    result = game.CurrentExperiencePoints + xpFromGame;
                    break;
                case "TimeSpent":
                    IEnumerable<SpendTimeJournalEntry> spendJournal = game.Journal.FindSpendTimeJournalEntries(e => true);
                    result = spendJournal.Select(e => e.AmountOfTimeSpent).Sum();
                    break;
                case "DamageTaken":
                    IEnumerable<TakeDamageJournalEntry> damageJournal = game.Journal.FindTakeDamageJournalEntries(e => e.HeroThatTookDamage != null);
                    result = damageJournal.Select(e => e.AmountOfDamageTaken).Sum();
                    break;
                case "EncountersSurvived":
                    IEnumerable<SufferConsequencesJournalEntry> suffersJournal = game.Journal.FindSufferConsequencesJournalEntries(e => e.EncounterCard != null);
                    result = suffersJournal.Count();
                    // Example: 5 suffered encounters, plus a loss whose current encounter matches
                    // the identifier of the last journal entry, count as 4.
                    if(result > 0 && game.GameOverEndingResult == EndingResult.LoseHeroesDefeated)
                    {
                        //if we lose the dungeon, we wont count that last encounter.
                        EncounterCardController lastEncounter = game.CurrentEncounterCardController;
                        EncounterCard lastEncounterInGameJournal = suffersJournal.Last().EncounterCard;
                        if(lastEncounter != null && lastEncounter.Identifier == lastEncounterInGameJournal.Identifier)
                        {
                            UnityEngine.Debug.Log("Reducing stat by 1 since we lost to the last encounter");
                            result -= 1;
                        }
                    }
                    break;
            }

            if (result == null)
            {
                // The face is read from the ID's last character, e.g. "Roll_4" counts rolls whose
                // value after rolling was 4. Only one character is read, so faces are single
                // digits.
                if (statID.StartsWith("Roll_"))
                {
                    int number = Int32.Parse(statID.Substring(statID.Length - 1, 1));
                    IEnumerable<RollDieJournalEntry> rollJournal = game.Journal.FindRollDieJournalEntries(e => e.DieValueAfterRoll == number);
                    result = rollJournal.Count();
                }
            }

            return result;
        }
    }
}
