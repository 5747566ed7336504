/*
 * Shows one option of a peril as a button with a time cost, a highlight colour taken from its
 * challenge box's die type and, for split loot, an arrow and a loot label. ConfigureWithActivation
 * stores a callback and sets the highlight. A click hands the option to that callback once, and
 * ClearActivation removes both the highlight and the callback.
 */
using TMPro;
using System;
using UnityEngine;
using UnityEngine.UI;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
	public class PerilOptionView : MonoBehaviour
	{
		public TextMeshProUGUI TitleLabel;
		public HighlightImage HighlightImage;
		public Button Button;
		public Canvas Canvas;	// set this to our canvas 
		public Image SplitLootArrowImage;
		public TextMeshProUGUI SplitLootLabel;

		private Action<PerilOptionController> _completionHandler;

		[NonSerialized]
		private PerilOptionController _perilOption;
		public PerilOptionController PerilOption
		{
			get
			{
				return _perilOption;
			}
		}

		// Use this for initialization
		void Start ()
		{
			SetHighlighted(false);
		}

		public void Configure(PerilOptionController perilOption)
		{
			this._perilOption = perilOption;

			var text = perilOption.Title + ": ";
			// A null CostTime counts as 0; a cost of 2 gives "Title: {Time}{Time}" before the
			// templates are expanded.
			for (int i = 0; i < perilOption.CostTime.GetValueOrDefault(); i++) {
				text += "{Time}";
			}
			this.TitleLabel.text = TextHelper.ReplaceTemplates(text);
			// DieType must have a value here; die types with no entry keep the prefab's highlight
			// colour.
			if (GameConstants.BoxHighlightColors.ContainsKey(perilOption.ChallengeBoxController.DieType.Value)) {
				this.HighlightImage.HighlightEndColor = GameConstants.BoxHighlightColors[perilOption.ChallengeBoxController.DieType.Value];
			}

			this.SplitLootArrowImage.gameObject.SetActive(perilOption.LootType != null);
			if (perilOption.LootType != null)
			{
				if (perilOption.LootType.Value == Engine.LootType.SkillOrPotion)
				{
					// Skill-or-potion loot turns the arrow 90 degrees and names whichever reward
					// the encounter card has.
					this.SplitLootArrowImage.transform.localRotation = Quaternion.Euler(0, 0, 90.0f);
					this.SplitLootLabel.text = perilOption.OwnerPerilController.OwnerEncounterCardController.HasPotionReward ? "POTION" : "SKILL";
				}
				else
				{
					this.SplitLootLabel.text = "ITEM";
				}
			}
		}

		public void ConfigureWithActivation(PerilOptionsActivation activation, Action<PerilOptionController> completionHandler)
		{
			this._completionHandler = completionHandler;

			UpdateActivationEnabled(activation);
		}

		public void ClearActivation()
		{
			this.SetHighlighted(false);
			this._completionHandler = null;
		}

		public void UpdateActivationEnabled(PerilOptionsActivation activation)
		{
			this.SetHighlighted(activation.IsEnabled);
		}

		#region Event Handlers

		public void Clicked()
		{
			if (this._completionHandler != null)
			{
				this._completionHandler(this._perilOption);
				// Cleared after use so a second click does nothing until a new activation supplies
				// a callback.
				this._completionHandler = null;
			}
		}

		private void SetHighlighted(bool highlighted)
		{
			this.Button.interactable = highlighted;
			this.HighlightImage.SetHighlighted(highlighted);
			if (this.Canvas != null)
			{
				// Overriding sorting makes the highlighted option use its own canvas's sorting
				// order instead of its parent's.
				this.Canvas.overrideSorting = highlighted;
			}
		}
		#endregion
	}
}
