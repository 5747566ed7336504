using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	/// <summary>
	/// A focus is a "tech tree" that will allow the player to modify their hero
	/// with characteristics (called talents).
	/// </summary>
	[Serializable]
	public class Focus : BaseModel
	{
		#region Fields

		/// <summary>
		/// Talents are saved with the focus. The definition is not saved and is reattached by
		/// SetDefinition after loading.
		/// </summary>
		private List<Talent> _talents;
		[NonSerialized]
		private FocusDefinition _focusDefinition;
		
		#endregion
		
		#region Model Properties

		/// <summary>
		/// The checklist that this focus belongs to.
		/// </summary>
		public Checklist OwnerChecklist { get; private set; }

		public IEnumerable<Talent> Talents
		{
			get
			{
				return _talents;
			}
		}
		
		#endregion
		
		#region Derived Properties

		public FocusDefinition FocusDefinition
		{
			get
			{
				return _focusDefinition;
			}
		}

		public string Title
		{
			get
			{
				return FocusDefinition.Title;
			}
		}

		public int NumberOfEarnedTalents
		{
			get
			{
				return EarnedTalents.Count();
			}
		}

		public IEnumerable<Talent> EarnedTalents
		{
			get
			{
				return Talents.Where(t => t.IsEarned);
			}
		}

		public bool IsBasic
		{
			get
			{
				return FocusDefinition.IsBasic;
			}
		}

		public bool IsComplete
		{
			get
			{
				// A focus with no talents counts as complete.
				return Talents.All(t => t.IsEarned);
			}
		}

		#endregion

		#region Constructors

		public Focus(FocusDefinition definition, Checklist checklist)
		{
			// Runs before _talents exists, so it only stores the definition; each Talent
			// constructor sets its own.
			SetDefinition(definition);
			// Copied so SetDefinition can rematch talents and focuses by identifier after loading.
			Identifier = definition.Identifier;
			OwnerChecklist = checklist;
			_talents = new List<Talent>();
			foreach (var talentDefinition in definition.TalentDefinitions)
			{
				var talent = new Talent(talentDefinition, this);
				_talents.Add(talent);
			}
		}

		#endregion Constructors
		
		#region Methods

		/// <summary>
		/// This method will be called after loading the game, to re-assign the
		/// singleton instances to any models that reference them.
		/// </summary>
		public void SetDefinition(FocusDefinition definition)
		{
			_focusDefinition = definition;
			if (_talents != null)
			{
				foreach (var talent in _talents)
				{
					// get the matching talent definition
					var talentDefinition = _focusDefinition.TalentDefinitions.Where(td => td.Identifier == talent.Identifier).FirstOrDefault();
					// A saved talent missing from the definition gets null, and its Title, Body
					// and TalentType then fail.
					talent.SetDefinition(talentDefinition);
				}
			}
		}

		public override string ToString()
		{
			// Prints only the checklist identifier, because Checklist.ToString prints its focuses
			// and printing the whole checklist here would recurse.
			return string.Format(
			                     "[Focus: OwnerChecklist={0}, Talents={1}, FocusDefinition={2}, Title={3}, NumberOfEarnedTalents={4}, EarnedTalents={5}]",
								OwnerChecklist.Identifier, Talents.ToCommaList(), FocusDefinition, Title,
								NumberOfEarnedTalents, EarnedTalents.ToCommaList());
		}

		#endregion
	}
}
