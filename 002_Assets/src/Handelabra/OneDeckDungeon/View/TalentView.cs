/*
 * Shows one talent of a checklist: a label built from its encounter-type icons, title and body,
 * one CheckboxView per checkbox, and a mark button. It listens for checkbox changes from its
 * controller and, for basic-skill talents, also handles basic-skill choices and answers whether a
 * basic skill is allowed. Once a basic-skill talent is earned outside a game, the label becomes a
 * prompt and a skill view shows the chosen basic skill.
 */
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
	public class TalentView : MonoBehaviour
	{
		public CheckboxView CheckboxViewPrefab;
		public GameObject CheckboxParent;
		public TextMeshProUGUI Label;
		public Button MarkCheckboxButton;
		public Color EarnedColor;
		public Color UnearnedColor;

		public SkillView BasicSkillView;

		[System.NonSerialized]
		private ChecklistController _controller;
		[System.NonSerialized]
		private Talent _talent;

		[System.NonSerialized]
		private Dictionary<Checkbox, CheckboxView> _checkboxViews;

		#region Set-Up

		private void OnDestroy()
		{
			if (this._controller != null)
			{
				this._controller.OnCheckboxChangedInvoker -= HandleCheckboxChanged;
				// Mirrors Configure: only basic-skill talents subscribed to the two extra events.
				if (this._talent.TalentType == TalentType.BasicSkill)
				{
					this._controller.OnBasicSkillChosenInvoker -= HandleBasicSkillChosen;
					this._controller.IsBasicSkillAllowedInvoker -= IsBasicSkillAllowed;
				}
			}
		}

		public void Configure(ChecklistController controller, Talent talent)
		{
			this._controller = controller;
			this._talent = talent;
			controller.OnCheckboxChangedInvoker += HandleCheckboxChanged;
			if (talent.TalentType == TalentType.BasicSkill)
			{
				this._controller.OnBasicSkillChosenInvoker += HandleBasicSkillChosen;
				// Lets the controller ask whether a basic skill may be chosen, decided by DLC
				// availability.
				this._controller.IsBasicSkillAllowedInvoker += IsBasicSkillAllowed;
			}

			var encounterTextTemplates = string.Empty;
			if (talent.HasSkill)
			{
				// Boss-only skills get just the boss icon; otherwise each encounter type adds one
				// template, so types X and Y give "{X}{Y} ", the trailing space separating icons
				// from the title.
				if (talent.SkillDefinition.IsUsableInBossFightOnly)
				{
					encounterTextTemplates = "{Boss} ";
				}
				else if (talent.SkillDefinition.EncounterTypes.Count() > 0)
				{
					foreach (var type in talent.SkillDefinition.EncounterTypes)
					{
						encounterTextTemplates += "{" + type + "}";
					}
					encounterTextTemplates += " ";
				}
			}

			var labelText = string.Format("{0}<b>{1}:</b> {2}", encounterTextTemplates, talent.Title, talent.Body);
			this.Label.text = TextHelper.ReplaceTemplates(labelText);

			this._checkboxViews = new Dictionary<Checkbox, CheckboxView>();
			foreach (var checkboxData in talent.Checkboxes)
			{
				var newCheckbox = Instantiate(this.CheckboxViewPrefab, this.CheckboxParent.transform);
				newCheckbox.gameObject.SetActive(true);
				newCheckbox.Configure(checkboxData);
				// Keyed by the model checkbox so change events can find the matching view.
				this._checkboxViews[checkboxData] = newCheckbox;
			}

			this.UpdateDisplay();
		}


		#endregion

		#region Event Handlers

		public void MarkCheckbox()
		{
			this._controller.MarkCheckbox(_talent, true);
		}

		public void ToggleBasicSkill()
		{
			this._controller.ToggleChosenBasicSkill();
		}

		private bool IsBasicSkillAllowed(ChecklistController controller, BasicSkillCardDefinition basicSkill)
		{
			return DLCHelper.IsBasicSkillPlayable(basicSkill.Identifier);
		}

		private void UpdateDisplay()
		{
			this.MarkCheckboxButton.interactable = this._controller.CanMarkCheckbox(this._talent);
			Label.color = this._talent.IsEarned ? this.EarnedColor : this.UnearnedColor;

			if (this._talent.TalentType == TalentType.BasicSkill && this._talent.IsEarned && _controller.Game == null && _controller.HeroIdentifier != null)
			{
				this.BasicSkillView.gameObject.SetActive(true);

				// Replaces the talent text set in Configure; nothing here restores it.
				this.Label.text = "<b>Select a Basic Skill:</b>";
				this.DisplayChosenBasicSkill();
			}
			else
			{
				this.BasicSkillView.gameObject.SetActive(false);
			}
		}

		private void DisplayChosenBasicSkill()
		{
			// Builds a throwaway one-hero game with this checklist under "Mage", only to get the
			// first hero card's basic skill controller for the skill view.
			var characters = new Dictionary<string, Engine.Model.Checklist>();
			characters["Mage"] = this._controller.Checklist;
			var game = new Game("DragonsCave", new string[] { "Mage" }, GameConstants.CoreGamePotions, null, Difficulty.Veteran, characters, null);
			var gameController = new GameController(game);
			var skillController = gameController.HeroCardControllers.First().BasicSkillController;
			Debug.Log("Showing basic skill: " + skillController);
			this.BasicSkillView.Configure(skillController, false);
		}

		private void HandleCheckboxChanged(ChecklistController controller, Checkbox checkbox)
		{
			// The controller reports every checkbox change; only this talent's own views are
			// toggled, but the display refreshes on any change.
			if (this._checkboxViews.ContainsKey(checkbox))
			{
				this._checkboxViews[checkbox].Toggle.isOn = checkbox.IsChecked;
			}

			UpdateDisplay();
		}

		private void HandleBasicSkillChosen(ChecklistController controller, BasicSkillCardDefinition basicSkill)
		{
			UpdateDisplay();

			// Full size is hidden first and shown again only when a skill was chosen, so a null
			// choice leaves it hidden.
			BasicSkillView.HideFullSize();
			if (basicSkill != null)
			{
				BasicSkillView.ShowFullSize();
			}
		}

		#endregion
	}
}
