/*
 * Models one talent as a list of colored checkboxes built from its definition, and the talent
 * counts as earned once every box is checked. Marking checks the highest-colored unchecked box
 * within a given limit. ModifyGameSetup applies extra-potion or extra-health effects. The
 * definition is not serialized, so SetDefinition must run after loading before any
 * definition-backed property is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	/// <summary>
	/// A talent is a characteristic of a hero modifying the rules of the hero.
	/// </summary>
	[Serializable]
	public class Talent : BaseModel
	{
		#region Fields

		/// <summary>
		/// Checkbox state is serialized with the talent, while SetDefinition reattaches the
		/// definition it was built from.
		/// </summary>
		private List<Checkbox> _checkboxes;
		[NonSerialized]
		private TalentDefinition _talentDefinition;
		
		#endregion

		#region Model Properties

		public Focus OwnerFocus { get; private set; }

		public IEnumerable<Checkbox> Checkboxes
		{
			get
			{
				return _checkboxes;
			}
		}

		public HeroCard OwnerHeroCard { get; private set; }

		#endregion
		
		#region Derived Properties

		public TalentDefinition TalentDefinition
		{
			get
			{
				return _talentDefinition;
			}
		}

		public string Title
		{
			get
			{
				return TalentDefinition.Title;
			}
		}

		public TalentType TalentType
		{
			get
			{
				return TalentDefinition.TalentType;
			}
		}

		public string Body
		{
			get
			{
				return TalentDefinition.Body;
			}
		}

		public SkillDefinition SkillDefinition
		{
			get
			{
				return TalentDefinition.SkillDefinition;
			}
		}

		public bool HasSkill
		{
			get
			{
				return SkillDefinition != null;
			}
		}

		public bool IsEarned
		{
			get
			{
				// All returns true on an empty list, so a talent defined with no checkboxes counts
				// as earned from the start.
				return Checkboxes.All(c => c.IsChecked);
			}
		}

		public int NumberOfCheckedCheckboxes
		{
			get
			{
				return Checkboxes.Where(c => c.IsChecked).Count();
			}
		}

		public int NumberOfUncheckedCheckboxes
		{
			get
			{
				return Checkboxes.Where(c => c.IsChecked == false).Count();
			}
		}

		#endregion Derived Properties

		#region Constructors

		public Talent(TalentDefinition definition, Focus focus)
		{
			SetDefinition(definition);

			Identifier = definition.Identifier;

			_checkboxes = new List<Checkbox>();
			// Boxes are appended green, then yellow, then red, using the definition's count for
			// each color.
			definition.CheckboxesGreen.For(i => _checkboxes.Add(new Checkbox(this, CheckboxColor.Green)));
			definition.CheckboxesYellow.For(i => _checkboxes.Add(new Checkbox(this, CheckboxColor.Yellow)));
			definition.CheckboxesRed.For(i => _checkboxes.Add(new Checkbox(this, CheckboxColor.Red)));

			OwnerFocus = focus;
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// This method will be called after loading the game, to re-assign the
		/// singleton instances to any models that reference them.
		/// </summary>
		public void SetDefinition(TalentDefinition talentDefinition)
		{
			_talentDefinition = talentDefinition;
		}

		public Checkbox MarkCheckbox(CheckboxColor maximumColor)
		{
			// Only unchecked boxes whose color value does not exceed the limit qualify. Among
			// them, the one with the greatest color value is checked first. If none qualify, null
			// is returned and a warning is logged.
			var checkbox = Checkboxes
				.Where(c => (int)c.CheckboxColor <= (int)maximumColor && !c.IsChecked)
				.OrderByDescending(c => c.CheckboxColor)
				.FirstOrDefault();
			if (checkbox != null)
			{
				checkbox.SetChecked(true);
			}
			else
			{
				Log.Warning("Talent.MarkCheckbox() was called, but no unchecked checkboxes of that color were found.");
			}
			return checkbox;
		}

		public void CheckCheckboxes(CheckboxColor maximumColor, int numberOfChecks)
		{
			// Each pass marks at most one box, so passes beyond the qualifying boxes only log
			// warnings. A zero or negative count marks nothing.
			for (int i = 0; i < numberOfChecks; i++)
			{
				MarkCheckbox(maximumColor);
			}
		}

		public Checkbox FindCheckbox(Func<Checkbox, bool> criteria)
		{
			return Checkboxes.Where(criteria).FirstOrDefault();
		}

		/// <summary>
		/// This will modify the game setup. This should only be called on START of the game
		/// </summary>
		public void ModifyGameSetup(Game game)
		{
			// Each call moves one more potion token from the general supply to the game's
			// available tokens. Talent types other than these two change nothing.
			if (TalentType == TalentType.ExtraPotion)
			{
				game.AdjustAvailablePotionTokens(1);
				game.GeneralSupply.AdjustPotionTokens(-1);
			}
			else if (TalentType == TalentType.ExtraHealth)
			{
				// OwnerHeroCard must have been set through SetOwnerHeroCard before this runs, or
				// this dereferences null.
				OwnerHeroCard.SetBonusHealth(1);
			}
		}

		public bool HasCheckableCheckboxes(Game game, Checklist checklist)
		{
			// True when at least one checkbox passes Checkbox.CanBeChecked for the given game and
			// checklist.
			return Checkboxes.Where(c => c.CanBeChecked(game, checklist)).Count() > 0;
		}

		public void SetOwnerHeroCard(HeroCard heroCard)
		{
			OwnerHeroCard = heroCard;
		}

		#endregion Methods
		
		public override string ToString()
		{
			return string.Format(
			                     "[Talent: OwnerFocus={0}, Checkboxes={1}, OwnerHeroCard={2}, TalentDefinition={3}, Title={4}, TalentType={5}, Body={6}, SkillDefinition={7}, HasSkill={8}, IsEarned={9}, NumberOfCheckedCheckboxes={10}, NumberOfUncheckedCheckboxes={11}]",
								OwnerFocus.Title, Checkboxes.ToCommaList(), OwnerHeroCard, TalentDefinition, Title,
								TalentType, Body, SkillDefinition, HasSkill, IsEarned, NumberOfCheckedCheckboxes,
								NumberOfUncheckedCheckboxes);
		}
	}
}
