/*
 * Switches the fight layout between one-hero and two-hero dice elements and moves the enemy
 * panel's top edge to match, either at once or tweened over PanelSizeChangeDuration.
 */
using UnityEngine;
using UnityEngine.UI;
using Handelabra.OneDeckDungeon.Engine;
using DG.Tweening;

namespace Handelabra.OneDeckDungeon.View
{
	public class FightPanel : MonoBehaviour
	{
		public GameObject[] DiceElements1P;
		public GameObject[] DiceElements2P;
		public RectTransform EnemyPanel;
		/// <summary>
		/// These defaults work out to top offsets of -35 and -210, so the two-hero layout lowers
		/// the enemy panel's top edge by 175 units.
		/// </summary>
		public float EnemyPanel1POffset = -60.5f + 25.5f;
		public float EnemyPanel2POffset = -235.5f + 25.5f;
		public Button ReturnDiceButton;

		/// <summary>
		/// Hiding the panel always hides the return-dice button too.
		/// </summary>
		private void OnDisable()
		{
			this.ReturnDiceButton.gameObject.SetActive(false);
		}

		public void ConfigureForHeroes(int numHeroes, bool animated)
		{
			Debug.Log($"ConfigureForHeroes: {numHeroes}");
			bool hasTwoHeroes = numHeroes > 1;
			foreach (GameObject obj in this.DiceElements1P)
			{
				obj.SetActive(!hasTwoHeroes);
			}
			foreach (GameObject obj in this.DiceElements2P)
			{
				obj.SetActive(hasTwoHeroes);
			}

			// Only the y of offsetMax changes; x keeps its current value.
			var offsetMax = this.EnemyPanel.offsetMax;
			offsetMax.y = hasTwoHeroes ? this.EnemyPanel2POffset : this.EnemyPanel1POffset;
			if (animated)
			{
				DOTween.To(() => this.EnemyPanel.offsetMax, x => this.EnemyPanel.offsetMax = x, offsetMax, GameConstants.PanelSizeChangeDuration);
			}
			else
			{
				this.EnemyPanel.offsetMax = offsetMax;
			}
		}
	}
}
