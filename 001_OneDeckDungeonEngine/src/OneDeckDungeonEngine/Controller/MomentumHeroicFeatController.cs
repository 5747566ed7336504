/*
 * During a combat challenge, leaving the use-skills-and-place-dice state sets this feat to wait
 * for one heroic die. The base AfterAction then runs for every action, including that one.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class MomentumHeroicFeatController : HeoricFeatStorageController
	{
		public MomentumHeroicFeatController(GameController gameController, HeroicFeat heroicFeat)
			: base(gameController, heroicFeat)
		{
		}

		public override void AfterAction(GameAction action)
		{
            if (IsCurrentChallengeCombat())
            {
				if (IsChangeStateAction(action, a => a.FromStateController != null && a.FromStateController.IsStateType(StateType.UseSkillsPlaceDice)))
				{
					WaitingForHeroicDice = 1;
				}
			}
			base.AfterAction(action);
		}
	}
}
