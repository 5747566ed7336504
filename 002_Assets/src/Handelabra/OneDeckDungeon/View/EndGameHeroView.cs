/*
 * Extends the hero card view with a panel showing how many progression check-marks the hero
 * earned.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;
using TMPro;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View {
	public class EndGameHeroView : HeroCardView
	{
		public GameObject CheckboxPanel;
		public TextMeshProUGUI CheckboxLabel;

		public void ConfigureWithChecklist(ChecklistController checklist)
		{
			ShowFullCard.Checklist = checklist;

			if (checklist != null && checklist.TotalEarnedCheckmarks > 0)
			{
				// The sprite name is the checkbox colour plus "Checked"; with no checklist or zero
				// marks the panel is hidden.
				CheckboxLabel.text = string.Format("{0} <sprite name=\"{1}Checked\"> Earned", checklist.TotalEarnedCheckmarks, checklist.CheckboxColor);
				CheckboxPanel.SetActive(true);
			}
			else
			{
				CheckboxPanel.SetActive(false);
			}
		}
	}
}
