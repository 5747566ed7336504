using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	[Serializable]
	public class Checklist : BaseModel
	{
		#region Fields

		/// <summary>
		/// Only the focus list and prestige count are saved. The definition, chosen focus and
		/// chosen basic skill keep their defaults after loading until set again.
		/// </summary>
		private List<Focus> _focuses;
		[NonSerialized]
		private ChecklistDefinition _checklistDefinition;
		[NonSerialized]
		private Focus _chosenFocus;
		[NonSerialized]
		private BasicSkillCardDefinition _chosenBasicSkillCardDefinition;

		#endregion
		
		#region Model Properties

		public IEnumerable<Focus> Focuses
		{
			get
			{
				return _focuses;
			}
		}

		/// <summary>
		/// Read through the definition, so this needs SetDefinition to have run after loading.
		/// </summary>
		public IEnumerable<BasicSkillCardDefinition> BasicSkillCardDefinitions
		{
			get
			{
				return ChecklistDefinition.BasicSkillCardDefinitions;
			}
		}

		/// <summary>
		/// The number of times the player has prestiged.
		/// </summary>
		public int PrestigeCount { get; private set; }
		
		#endregion
		
		#region Derived Properties

		public ChecklistDefinition ChecklistDefinition
		{
			get
			{
				return _checklistDefinition;
			}
		}

		public Focus ChosenFocus
		{
			get
			{
				return _chosenFocus;
			}
		}

		public BasicSkillCardDefinition ChosenBasicSkillCardDefinition
		{
			get
			{
				return _chosenBasicSkillCardDefinition;
			}
		}

		public string ExpansionIdentifier
		{
			get
			{
				return ChecklistDefinition.ExpansionIdentifier;
			}
		}

		public int NumberOfEarnedTalents
		{
			get
			{
				return Focuses.Select(f => f.NumberOfEarnedTalents).Sum();
			}
		}

		public IEnumerable<Talent> ActiveTalents
		{
			get
			{
				// Basic focus talents come first, then the chosen focus's. If the chosen focus is
				// the Basic one, its talents are added twice.
				var activeTalents = new List<Talent>();
				// Relies on the basic focus having the identifier "Basic".
				var basicFocus = FindFocus("Basic");
				if (basicFocus != null)
				{
					activeTalents.AddRange(basicFocus.EarnedTalents);
				}
				if (ChosenFocus != null)
				{
					activeTalents.AddRange(ChosenFocus.EarnedTalents);
				}
				return activeTalents;
			}
		}

		/// <summary>
		/// Choosable focuses must be non-basic and have at least one earned talent.
		/// </summary>
		public IEnumerable<Focus> ChoosableFocuses
		{
			get
			{
				return Focuses.Where(f => !f.IsBasic && f.NumberOfEarnedTalents > 0);
			}
		}

		public bool IsComplete
		{
			get
			{
				// True when there are no focuses.
				return Focuses.All(f => f.IsComplete);
			}
		}

		#endregion Derived Properties
		
		#region Constructors

		public Checklist()
		{
			// Defaults to the base game checklist definition.
			Setup("BaseGameChecklist");
		}

		public Checklist(ChecklistDefinition definition)
		{
			Setup(definition);
		}

		#endregion Constructors
		
		#region OnDeserialized

		/// <summary>
		/// This method is called when the Game is deserialized. It is used
		/// to set the Definitions, which are not serialized.
		/// </summary>
        protected override void Deserialize()
		{
			// Saves without an Identifier load as the base game checklist. This must run before
			// the count check, which reads ChecklistDefinition.
			SetDefinition(Identifier ?? "BaseGameChecklist");

			//Fix old Checklist data
			if (Focuses.Count() != ChecklistDefinition.FocusDefinitions.Count())
			{
				// Adds only focuses that are defined but absent from the save, so earned progress
				// in existing focuses is kept. New focuses get their definitions in their
				// constructor.
				var definedFocuses = ChecklistDefinition.FocusDefinitions.Where(fd => !Focuses.Any(f => f.Identifier == fd.Identifier));
				AddFocuses(definedFocuses);
			}
		}
		#endregion OnDeserialized

		#region Methods

		private void Setup(string checklistIdentifier)
		{
			var definition = DefinitionCache.GetChecklistDefinition(checklistIdentifier);
			Setup(definition);
		}
		
		private void Setup(ChecklistDefinition definition)
		{
			// _focuses is still null here, so this only stores the definition; each Focus
			// constructor sets its own.
			SetDefinition(definition);

			// Stored so Deserialize can look the definition up again by identifier.
			Identifier = definition.Identifier;
			
			_focuses = new List<Focus>();
			AddFocuses(ChecklistDefinition.FocusDefinitions);
		}

		/// <summary>
		/// This method will be called after loading the game, to re-assign the
		/// singleton instances to any models that reference them.
		/// </summary>
		public void SetDefinition(string checklistIdentifier)
		{
			var definition = DefinitionCache.GetChecklistDefinition(checklistIdentifier);
			SetDefinition(definition);
		}

		public void SetDefinition(ChecklistDefinition definition)
		{
			_checklistDefinition = definition;
			if (_focuses != null)
			{
				foreach (var focus in _focuses)
				{
					// Matched by Identifier. A saved focus that is no longer defined gets a null
					// definition.
					focus.SetDefinition(
					                    _checklistDefinition.FocusDefinitions
					                    .Where(fd => fd.Identifier == focus.Identifier)
					                    .FirstOrDefault ());
				}
			}
		}

		/// <summary>
		/// Each check marks the highest unchecked box whose color is not above the given color.
		/// </summary>
		public void CheckCheckboxes(Talent talent, CheckboxColor color, int numberOfChecks)
		{
			if (talent != null)
			{
				talent.CheckCheckboxes(color, numberOfChecks);
			}
			else
			{
				Log.Error("CheckCheckboxes() was called with a null Talent.");
			}
		}

		public void CheckCheckboxes(string talentIdentifier, CheckboxColor color, int numberOfChecks)
		{
			var talent = FindTalent(talentIdentifier);
			CheckCheckboxes(talent, color, numberOfChecks);
		}

		public Focus FindFocus(string identifier)
		{
			// Returns the first match, or null when none is found.
			return Focuses.Where(f => f.Identifier == identifier).FirstOrDefault ();
		}

		public Talent FindTalent(string identifier)
		{
			// Searches every focus, the basic one included; the first talent with the identifier
			// wins.
			return Focuses.SelectMany(f => f.Talents).Where(t => t.Identifier == identifier).FirstOrDefault();
		}

		public void SetChosenFocus(Focus focus)
		{
			_chosenFocus = focus;
			// A basic focus is still stored, with only a warning. Passing null clears the choice.
			if (focus != null && focus.IsBasic)
			{
				Log.Warning("Basic focus was chosen: " + focus);
			}
		}

		public void SetChosenFocus(string focusIdentifier)
		{
			var focus = FindFocus(focusIdentifier);
			SetChosenFocus(focus);
		}

		/// <summary>
		/// Applies only the Basic and chosen-focus talents. Call it once at game start, since
		/// potion adjustments add up on each call.
		/// </summary>
		public void ModifyGameSetup(Game game)
		{
			foreach(var talent in ActiveTalents)
			{
				talent.ModifyGameSetup(game);
			}
		}

		public void SetChosenBasicSkill(BasicSkillCardDefinition basicSkill)
		{
			_chosenBasicSkillCardDefinition = basicSkill;
		}

		public void SetChosenBasicSkill(string basicSkillIdentifier)
		{
			// An unknown identifier leaves the previous choice unchanged.
			var basicSkillDefinition = FindBasicSkillCardDefinition(basicSkillIdentifier);

			if (basicSkillDefinition != null)
			{
				SetChosenBasicSkill(basicSkillDefinition);
			}
			else
			{
				Log.Warning("SetChosenBasicSkill() called but not found in Checklist: " + basicSkillIdentifier);
			}
		}

		public BasicSkillCardDefinition FindBasicSkillCardDefinition(string basicSkillIdentifier)
		{
			return BasicSkillCardDefinitions.Where(c => c.Identifier == basicSkillIdentifier).FirstOrDefault ();
		}

		/// <summary>
		/// If you count all the unchecked checkboxes in the talent, at least one of them
		/// must be able to be checked with the criteria the game calls for.
		/// </summary>
		public bool HasCheckableCheckboxes(Game game, Talent talent)
		{
			if (talent != null)
			{
				return talent.Checkboxes.Any(c => c.CanBeChecked(game, this));
			}

			Log.Error("CanBeChecked() was called with a null talent!");
			return false;
		}

		public bool HasCheckableCheckboxes(Game game, string talentIdentifier)
		{
			var talent = FindTalent(talentIdentifier);
			return HasCheckableCheckboxes(game, talent);
		}

		/// <summary>
		/// Gets the number of checkmarks earned from the number of floors completed.
		/// </summary>
		public int GetEarnedCheckmarksCompletedFloors(Game game)
		{
			if (game != null)
			{
				// The floor reached minus one: being on floor 3 earns 2.
				return game.DungeonCard.CurrentFloorNumber - 1;
			}

			Log.Error("Checklist.CheckmarksCompletedFloors was called but the provided Game was null.");
			return 0;
		}

		/// <summary>
		/// Gets the number of checkmarks earned from the hero levels. It can only be calculated
		/// after the game is over.
		/// </summary>
		public int GetEarnedCheckmarksLeveledUp(Game game)
		{
			int checkmarks = 0;
			if (game != null)
			{
				// Level 4 earns 3, or 2 on Novice. On Novice at level 1 this gives -1.
				checkmarks = game.CurrentLevelNumber - 1;
				if (game.Difficulty == Difficulty.Novice) checkmarks--;
			}
			else
			{
				Log.Error("Checklist.CheckmarksLeveledUp was called but the provided Game was null.");
			}
			return checkmarks;
		}

		/// <summary>
		/// Gets the number of checkmarks earned from defeating the boss. This
		/// can only be calculated after the game is over.
		/// </summary>
		public int GetEarnedCheckmarksDefeatedBoss(Game game)
		{
			if (game != null)
			{
				// Only a WinBossDefeated ending earns the fixed 3.
				if (game.GameOverEndingResult.HasValueWhere(er => er == EndingResult.WinBossDefeated))
                {
					return 3;
                }
			}
			else
			{
				Log.Error("Checklist.CheckmarksDefeatedBoss was called but the provided Game was null.");
			}
			return 0;
		}

		/// <summary>
		/// Gets the number of checkmarks earned from the difficulty level of the game.
		/// </summary>
		public int GetEarnedCheckmarksDifficulty(Game game)
		{
			int checkmarks = 0;
			if (game != null)
			{
				// Counts only while the current challenge is a boss; otherwise 0 at any
				// difficulty.
				if (game.CurrentChallenge != null && game.CurrentChallenge.IsBoss)
				{
					switch (game.Difficulty)
					{
						case Difficulty.Novice:
							checkmarks = 0;
							break;
						case Difficulty.Standard:
							checkmarks = 1;
							break;
						case Difficulty.Veteran:
							checkmarks = 2;
							break;
						case Difficulty.Fearless:
							checkmarks = 3;
							break;
						default:
							Log.Warning("Checklist.CheckmarksDifficulty was passed an unknown difficulty level: " + game.Difficulty);
							break;
					}
				}
			}
			else
			{
				Log.Error("Checklist.CheckmarksDifficulty was called but the provided Game was null.");
			}
			return checkmarks;
		}

		public int GetEarnedCheckmarksTotal(Game game)
		{
			// Example: floor 3 (2), level 4 on Veteran (3), at the boss on Veteran (2) and
			// defeating it (3) totals 10.
			return GetEarnedCheckmarksCompletedFloors(game) +
				GetEarnedCheckmarksLeveledUp(game) +
				GetEarnedCheckmarksDifficulty(game) +
				GetEarnedCheckmarksDefeatedBoss(game);
		}

		/// <summary>
		/// Returns the highest CheckboxColor allowed to be checked, based on the difficulty
		/// level of the dungeon.
		/// </summary>
		public CheckboxColor? GetHighestCheckboxColorAllowedToBeChecked(Game game)
		{
			if (game != null)
			{
				// Uses the dungeon card's difficulty, not the game's Difficulty setting.
				var dungeonDifficulty = game.DungeonCard.DungeonDifficulty;
				switch (dungeonDifficulty)
				{
					case DungeonDifficulty.Easy:
						return CheckboxColor.Green;
					case DungeonDifficulty.Medium:
						return CheckboxColor.Yellow;
					case DungeonDifficulty.Hard:
					case DungeonDifficulty.VeryHard:
						return CheckboxColor.Red;
					default:
						Log.Error("HighestCheckboxColorAllowedToBeChecked called but the DungeonDifficulty was not recognized: " + dungeonDifficulty);
						break;
				}
			}
			else
			{
				Log.Error("HighestCheckboxColorAllowedToBeChecked was called but the provided Game was null!");
			}
			// Null for a null game or an unknown difficulty. Callers that read .Value will then
			// throw.
			return null;
		}

		/// <summary>
		/// Add focuses to the checklist
		/// </summary>
		/// <param name="focusDefinitions">Focus Definition</param>
		public void AddFocuses(IEnumerable<FocusDefinition> focusDefinitions)
		{
			// Nothing checks for duplicates; pass only definitions not already present, as
			// Deserialize does.
			foreach (FocusDefinition focusDefinition in focusDefinitions)
			{
				Focus focus = new Focus(focusDefinition, this);
				_focuses.Add(focus);

			}
		}

		#endregion Methods
		
		public override string ToString()
		{
			return string.Format("[Checklist: Focuses={0}, BasicSkillCardDefinitions={1}, ChecklistDefinition={2}, ChosenFocus={3}, ChosenBasicSkillCardDefinition={4}, ExpansionIdentifier={5}, NumberOfEarnedTalents={6}, ActiveTalents={7}]", Focuses.ToCommaList(), BasicSkillCardDefinitions.ToCommaList(), ChecklistDefinition, ChosenFocus, ChosenBasicSkillCardDefinition, ExpansionIdentifier, NumberOfEarnedTalents, ActiveTalents.ToCommaList());
		}

		/// <summary>
		/// Increments the prestige count by 1.
		/// </summary>
		public void IncrementPrestigeCount()
		{
			PrestigeCount++;
		}
	}	
}
