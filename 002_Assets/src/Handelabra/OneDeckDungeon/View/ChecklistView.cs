/*
 * Shows a hero's or gauntlet's progression checklist and keeps it saved. Configure subscribes to
 * the controller's checkbox-change event and builds one FocusView per playable focus; each later
 * change saves the checklist and refreshes the labels. UpdateLabels picks one of two panels:
 * during a game it shows how many check-marks remain and the undo button, otherwise it shows
 * prestige and, once every playable focus is complete, the reset. Reset and the debug commands
 * change the checklist with the event unhooked, then save and refresh once and tell the NewGame
 * scene to redraw hero progression.
 */
using System.Collections.Generic;
using TMPro;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.View
{
	public class ChecklistView : MonoBehaviour
	{
		public FocusView FocusViewPrefab;
		public GameObject FocusParent;
		public TextMeshProUGUI CheckboxesLabel;
		public GameObject EndGamePanel;
		public GameObject NewGamePanel;
		public TextMeshProUGUI NewGameLabel;
		public Button UndoButton;
		public TextMeshProUGUI PrestigeHeadingLabel;
		public TextMeshProUGUI PrestigeLabel;
		public Button ResetButton;

		/// <summary>
		/// Null until Configure and again after Clear; the event handlers and commands assume it is
		/// set.
		/// </summary>
		[NonSerialized]
		private ChecklistController _controller;
		private List<FocusView> _focusViews = new List<FocusView>();

		#region Set-Up

		void OnDestroy()
		{
			if (this._controller != null)
			{
				this._controller.OnCheckboxChangedInvoker -= HandleCheckboxChanged;
			}
		}

		/// <summary>
		/// The event is unhooked before the controller is dropped so the old controller no longer
		/// calls into this view, then every focus view this object created is destroyed.
		/// </summary>
		public void Clear()
		{
			if (this._controller != null)
			{
				this._controller.OnCheckboxChangedInvoker -= HandleCheckboxChanged;
			}
			this._controller = null;

			foreach (var focusView in this._focusViews)
			{
				// Detaching first takes the view out of the layout at once, since Destroy only
				// takes effect at the end of the frame.
				focusView.transform.SetParent(null);
				Destroy(focusView.gameObject);
			}
			this._focusViews.Clear();
		}

		public void Configure(ChecklistController controller)
		{
			this._controller = controller;
			controller.OnCheckboxChangedInvoker += HandleCheckboxChanged;

			// Create the focus views
			foreach (var focus in controller.Checklist.Focuses)
			{
				// Focuses whose DLC isn't playable get no view; UpdateLabels likewise counts them
				// as complete.
				if (DLCHelper.IsFocusPlayable(focus.Identifier))
				{
					var focusView = Instantiate(this.FocusViewPrefab, this.FocusParent.transform);
					focusView.gameObject.SetActive(true);
					focusView.Configure(controller, focus);

					this._focusViews.Add(focusView);
				}
			}

			UpdateLabels();
		}

		#endregion

		#region Event Handlers

		private void UpdateLabels()
		{
			EndGamePanel.SetActive(false);
			NewGamePanel.SetActive(false);

			// A non-null Game means the checklist is shown after a game, when check-marks can be
			// spent.
			if (this._controller.Game != null)
			{
				// Game checklist
				EndGamePanel.SetActive(true);

				// Mark-Up
				if (this._controller.CheckmarksRemaining > 0)
				{
					// Each colour lists itself and all lower colours, so Yellow gives
					// "{GreenUnchecked} {YellowUnchecked}"; an unlisted colour leaves the markup
					// empty.
					var markupText = string.Empty;
					switch (_controller.CheckboxColor)
					{
						case CheckboxColor.Green:
							markupText = "{GreenUnchecked}";
							break;
						case CheckboxColor.Yellow:
							markupText = "{GreenUnchecked} {YellowUnchecked}";
							break;
						case CheckboxColor.Red:
							markupText = "{GreenUnchecked} {YellowUnchecked} {RedUnchecked}";
							break;
					}
					markupText = TextHelper.ReplaceTemplates(markupText);

					// The expanded markup is inserted and the whole string goes through
					// ReplaceTemplates again; with 3 marks left the second line reads "Check-marks
					// remaining: 3".
					this.CheckboxesLabel.text = TextHelper.ReplaceTemplates(string.Format("Click on {0} spaces to mark them.\nCheck-marks remaining: {1}", markupText, this._controller.CheckmarksRemaining));
				}
				else
				{
					this.CheckboxesLabel.text = "All of the check-marks earned this game have been used. Play again to earn more!";
				}


				// Undo
				this.UndoButton.gameObject.SetActive(this._controller.CanUndoMark);
			}
			else
			{
				// Starting checklist
				NewGamePanel.SetActive(true);
				NewGameLabel.text = "Earn check-marks after the game to unlock talents for your hero.";

				// Prestige, if manager
				this.PrestigeHeadingLabel.gameObject.SetActive(false);
				this.PrestigeLabel.gameObject.SetActive(false);
				this.ResetButton.gameObject.SetActive(false);
				// All is true for an empty focus list, and unplayable focuses count as complete so
				// locked DLC can't block a reset.
				var isComplete = _controller.Checklist.Focuses.All(focus => focus.IsComplete || !DLCHelper.IsFocusPlayable(focus.Identifier));
				if (isComplete)
				{
					// Gauntlet checklists are never offered a prestige reset.
					if (this._controller.Campaign != null)
					{
						this.NewGameLabel.text = "This gauntlet progression checklist is complete!";
					}
					else
					{
						// Shows the level after the reset: a PrestigeCount of 2 reads "to 3".
						this.NewGameLabel.text = string.Format("Your hero's progression checklist is complete! Reset to increase your prestige level to {0}.", _controller.Checklist.PrestigeCount + 1);
						this.ResetButton.gameObject.SetActive(true);
						// Runs on every refresh of a complete hero checklist, not only the first.
						SocialHelper.AwardAchievement("CompleteChecklist");
						if(GameConstants.CoreGameHeroes.Contains(_controller.HeroIdentifier))
						{
							ODDSocialHelper.CheckForCoreGameCompletedChecklists(_controller.HeroIdentifier);
						}
						else if (GameConstants.ForestOfShadowsHeroes.Contains(_controller.HeroIdentifier))
						{
							ODDSocialHelper.CheckForForestCompletedChecklists(_controller.HeroIdentifier);
						}
					}
				}
				else if (this._controller.Checklist.PrestigeCount > 0)
				{
					this.PrestigeHeadingLabel.gameObject.SetActive(true);
					this.PrestigeLabel.gameObject.SetActive(true);
					this.PrestigeLabel.text = _controller.Checklist.PrestigeCount.ToString();
				}
			}
		}

		/// <summary>
		/// Every checkbox change saves at once, so marks persist past this screen.
		/// </summary>
		private void HandleCheckboxChanged(ChecklistController controller, Checkbox checkbox)
		{
			this.Save();
			this.UpdateLabels();
		}

		public void Save()
		{
			// A campaign is saved whole for continuing; otherwise only this hero's checklist is
			// written.
			if (this._controller.Campaign != null)
			{
				GameSerializer.SaveForContinue(this._controller.Campaign);
			}
			else
			{
				// save to defalt checklist
				GameSerializer.SaveChecklist(this._controller.Checklist, this._controller.HeroIdentifier, true);
			}
		}

		#endregion

		#region Events

		public void Undo()
		{
			this._controller.UndoLastCheckmark();
		}

		public void Reset()
		{
			// The handler is unhooked around Prestige so any change events it raises don't each
			// save and relabel; a single save and refresh follow.
			this._controller.OnCheckboxChangedInvoker -= HandleCheckboxChanged;
			this._controller.Prestige();
			this._controller.OnCheckboxChangedInvoker += HandleCheckboxChanged;

			this.Save();
			this.UpdateLabels();

			this.UpdateNewGameItems();
		}

		public void DebugMarkAll()
		{
			_controller.OnCheckboxChangedInvoker -= HandleCheckboxChanged;
			foreach (var focus in _controller.Checklist.Focuses)
			{
				foreach (var talent in focus.Talents)
				{
					// n is read once before marking, so the loop runs that many times however the
					// count changes as boxes are marked.
					for (int i = 0, n = talent.NumberOfUncheckedCheckboxes; i < n; ++i)
					{
						_controller.MarkCheckbox(talent, false);
					}
				}
			}
			_controller.OnCheckboxChangedInvoker += HandleCheckboxChanged;

			this.Save();
			this.UpdateLabels();
			this.UpdateNewGameItems();
		}

		public void DebugClearAll()
		{
			// Only per-hero checklists are cleared; a campaign or a missing hero identifier
			// returns with nothing changed.
			if (_controller.Campaign != null || _controller.HeroIdentifier == null)
			{
				// we don't do this no more (manager checklists)
				return;
			}

			string checklistFileName = GameSerializer.GetChecklistFileName(_controller.HeroIdentifier);
			Debug.Log("Checklist file name: " + checklistFileName);

			if (checklistFileName != null)
			{
				GameSerializer.DeleteSaveFilename(checklistFileName, true);
			}

			// With the save file deleted, this loads a fresh checklist for the hero from the named
			// template.
			Checklist checklist = GameSerializer.LoadOrCreateChecklist(_controller.HeroIdentifier, "BaseGameChecklist");

			// Clear all the focus views
			foreach (var focusView in this._focusViews)
			{
				focusView.transform.SetParent(null);
				Destroy(focusView.gameObject);
			}
			this._focusViews.Clear();

			// Reconfigure everything
			ChecklistController controller = new ChecklistController(checklist, _controller.Game, _controller.Campaign, _controller.HeroIdentifier);
			// Configure subscribes the new controller and rebuilds the focus views; the two
			// PlayerPrefs keys then remove the hero's stored checklist basic-skill and focus
			// entries.
			this.Configure(controller);
			PlayerPrefsX.DeleteKey(GameConstants.GetChecklistBasicSkillKey(_controller.HeroIdentifier));
			PlayerPrefsX.DeleteKey(GameConstants.GetChecklistFocusKey(_controller.HeroIdentifier));

			this.UpdateNewGameItems();
		}
		#endregion

		private void UpdateNewGameItems()
		{
			Scene currentScene = SceneManager.GetActiveScene();
			// Only the NewGame scene is refreshed, and its root object must be named
			// NewGameViewController.
			if (currentScene.name == "NewGame")
			{
				GameObject currentControllerObject = currentScene.GetRootGameObjects().FirstOrDefault(g => g.name == "NewGameViewController");
				NewGameViewController viewController = currentControllerObject.GetComponent<NewGameViewController>();
				viewController.UpdateAllHeroProgression();
			}
		}
	}
}
