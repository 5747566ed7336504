/*
 * Holds one colored checkbox of a talent and decides whether it may still be marked, given the
 * color limit the checklist derives from the game's dungeon.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	[Serializable]
	public class Checkbox
	{
		#region Model Properties

		public Talent OwnerTalent { get; private set; }

		public CheckboxColor CheckboxColor { get; private set; }

		public bool IsChecked { get; private set; }
		#endregion Model Properties

		#region Constructors

		public Checkbox(Talent talent, CheckboxColor color)
		{
			OwnerTalent = talent;
			CheckboxColor = color;
		}

		#endregion Constructors

		#region Methods

		public void SetChecked(bool check)
		{
			IsChecked = check;
		}

		public bool CanBeChecked(Game game, Checklist checklist)
		{
			if (IsChecked) return false;
			// Colors are compared by enum value, so a box whose color lies above the allowed
			// highest color is rejected.
			if (checklist.GetHighestCheckboxColorAllowedToBeChecked(game).Value < CheckboxColor) return false;
			return true;
		}

		#endregion Methods
		
		public override string ToString()
		{
			return string.Format("[Checkbox: CheckboxColor={0}, IsChecked={1}]", CheckboxColor, IsChecked);
		}
	}
}
