/*
 * Shows the share of checked boxes in a label, counted over every checkbox of every talent of
 * every focus in one checklist, and rounded down to a whole percent.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using TMPro;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
	/// <summary>
	/// Shows total checklist completion in the campaign checklist button.
	/// </summary>
	public class CampaignChecklistButton : MonoBehaviour
	{
        public TextMeshProUGUI Label;

        public void Configure(Checklist checklist)
        {
			int numTotalCheckboxes = 0;
			int numChecked = 0;

			foreach (Focus focus in checklist.Focuses)
			{
				foreach (Talent talent in focus.Talents)
				{
					foreach (Checkbox checkbox in talent.Checkboxes)
					{
						numTotalCheckboxes++;
						if (checkbox.IsChecked)
							numChecked++;
					}
				}
			}

			// Multiplying by 100f first makes the division floating point. For example, 7 of 9
			// checked gives 77.78, which is floored and shown as 77%.
			Label.text = string.Format("Checklist\n{0}%", Mathf.FloorToInt(100f * numChecked / numTotalCheckboxes));
        }
    }
}
