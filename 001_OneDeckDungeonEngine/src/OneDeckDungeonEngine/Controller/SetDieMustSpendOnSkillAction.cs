/*
 * Game action that sets or clears a die's restriction to paying for skills. The bool given at
 * construction is passed to the die in DoAction, and the same bool decides whether the log text
 * says the restriction starts or ends.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class SetDieMustSpendOnSkillAction : GameAction
	{
		public Die DieBeingSet { get; private set; }
		public bool MustSpendOnSkillValue { get; private set; }
		
		public SetDieMustSpendOnSkillAction(GameController gameController, Model.Game game, BaseController source, Die die, bool MustSpendOnSkill) : base(gameController, game, source)
		{
			DieBeingSet = die;
			MustSpendOnSkillValue = MustSpendOnSkill;
		}
		
		public override void DoAction()
		{
			DieBeingSet.SetMustSpendOnSkill(MustSpendOnSkillValue);			
		}
		
		public override string ToFriendlyString()
		{
			// The wording follows the requested value, not the die's prior state, so clearing an
			// unset flag still reads as lifting it.
			if (MustSpendOnSkillValue)
			{
				return DieBeingSet.ToFriendlyString() + " can only be used to pay for a skill.";	
			}
			else
			{
				return DieBeingSet.ToFriendlyString() + " is no longer restricted to being used for a skill.";	
			}
		}
	}
}
