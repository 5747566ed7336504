/*
 * Shows the global statistics table: the panel is always configured with no game, showing both
 * local and global totals, over a number of global history entries chosen from HistoryValues. The
 * chosen index is kept in PlayerPrefsX. The navigation bar's right button, visible only under
 * SteamSocial and labelled from HistoryLabels, cycles that index and is disabled while the panel
 * loads.
 */
using Handelabra.OneDeckDungeon.Engine;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class StatisticsViewController : ViewController
    {
        public StatisticsPanel StatisticsPanel;

        /// <summary>
        /// These are parallel arrays read with the same stored index; each value is passed as the
        /// history length, where 0 means the overall total.
        /// </summary>
        public int[] HistoryValues;
        public string[] HistoryLabels;

        void Start()
        {
            this.StatisticsPanel.gameObject.SetActive(true);

            int state = PlayerPrefsX.GetInt("StatisticsHistoryAmountIndex");
            UpdateTable(this.HistoryValues[state]);
            this.UpdateRightButton();
        }

        void Update()
        {
            this.NavigationBar.RightButton.interactable = !StatisticsPanel.IsLoading;
        }

        public void ToggleGlobalHistory()
        {
            int state = PlayerPrefsX.GetInt("StatisticsHistoryAmountIndex");

            // Steps to the next entry and wraps around, e.g. with three values index 2 goes back
            // to 0.
            state++;

            if (state >= this.HistoryValues.Length)
            {
                state = 0;
            }

            PlayerPrefsX.SetInt("StatisticsHistoryAmountIndex", state);

            this.UpdateRightButton();

            // Update the table to reflect the new time
            UpdateTable(this.HistoryValues[state]);
        }

        public void UpdateRightButton()
        {
            int state = PlayerPrefsX.GetInt("StatisticsHistoryAmountIndex");
            string amountName = this.HistoryLabels[state];
            this.NavigationBar.SetRightButtonVisible(Social.Active is SteamSocial, amountName);
        }

        public void UpdateTable(int globalHistoryAmount)
        {
            this.StatisticsPanel.Configure(null, true, true, globalHistoryAmount);
        }
    }
}
