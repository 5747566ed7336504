using TMPro;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// One cell of the statistics table.
    /// </summary>
    public class StatisticsCell : MonoBehaviour
    {
        public TextMeshProUGUI Label;

        /// <summary>
        /// Replaces the label text; the cell keeps no other state.
        /// </summary>
        public void Configure(string text)
        {
            this.Label.text = text;
        }
    }
}
