/*
 * Displays one checklist focus: its title, its talents as TalentViews separated by divider
 * prefabs, and a button for choosing it as the hero's focus. Every FocusView on a controller
 * listens for OnFocusChosen, so choosing one recolours all of them to mark the new choice.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.View
{
	public class FocusView : MonoBehaviour
	{
		public TextMeshProUGUI TitleLabel;
		public TalentView TalentViewPrefab;
		public GameObject TalentParent;

		public Color ChosenColor;
		public Color NormalColor;
		public Button ChooseFocusButton;
		public Image BackgroundImage;

		public GameObject TalentSeparatorPrefab;

		[NonSerialized]
		private ChecklistController _controller;
		[NonSerialized]
		private Focus _focus;
		
		#region Set-Up

		private void OnDestroy()
		{
			if (this._controller != null)
			{
				this._controller.OnFocusChosenInvoker -= HandleFocusChosen;
			}
		}

		public void Configure(ChecklistController controller, Focus focus)
		{
			this._controller = controller;
			this._focus = focus;
			controller.OnFocusChosenInvoker += HandleFocusChosen;

			this.TitleLabel.text = focus.Title;

			// Highlighted only when a hero is set and this focus is the checklist's chosen one.
			BackgroundImage.color = controller.HeroIdentifier != null && focus == this._controller.Checklist.ChosenFocus ? this.ChosenColor : this.NormalColor;

			var first = true;
			foreach(var talent in focus.Talents)
			{
				// A separator goes before every talent but the first, so three talents give two
				// separators.
				if (!first)
				{
					var separatorGo = Instantiate(TalentSeparatorPrefab, TalentParent.transform);
					separatorGo.SetActive(true);
				}
				first = false;
				var talentView = Instantiate(this.TalentViewPrefab, this.TalentParent.transform);
				talentView.gameObject.SetActive(true);
				talentView.Configure(controller, talent);

			}
			// Choosable only outside a game, for a hero, and for a non-basic focus with at least
			// one earned talent.
			this.ChooseFocusButton.interactable = controller.Game == null && controller.HeroIdentifier != null && !focus.IsBasic && focus.NumberOfEarnedTalents > 0;
		}

		#endregion

		#region Event Handlers

		public void FocusButtonClicked()
		{
			this._controller.ChooseFocus(this._focus);
		}

		private void HandleFocusChosen(ChecklistController controller, Focus focus)
		{
			this.BackgroundImage.color = focus == this._focus ? this.ChosenColor : this.NormalColor;
		}

		#endregion
	}
}
