/*
 * Game action that sets or clears a die's restriction to covering armor boxes. The bool fixed at
 * construction is applied to the die in DoAction. The same bool picks the log wording, so true
 * reads as the restriction being imposed and false as it being lifted.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class SetDieMustCoverArmorBoxAction : GameAction
	{
		public Die DieBeingSet { get; private set; }
		public bool MustCoverArmorBoxValue { get; private set; }
		
		public SetDieMustCoverArmorBoxAction(GameController gameController, Model.Game game, BaseController source, Die die, bool mustCoverArmorBox) : base(gameController, game, source)
		{
			DieBeingSet = die;
			MustCoverArmorBoxValue = mustCoverArmorBox;
		}
		
		public override void DoAction()
		{
			DieBeingSet.SetMustCoverArmorBox(MustCoverArmorBoxValue);			
		}
		
		public override string ToFriendlyString()
		{
			if (MustCoverArmorBoxValue)
			{
				// Both messages depend only on the stored bool, not on the die's state before the
				// action.
				return DieBeingSet.ToFriendlyString() + " must only cover armor boxes.";	
			}
			else
			{
				return DieBeingSet.ToFriendlyString() + " is no longer restricted to armor boxes.";	
			}
		}
	}
}
