/*
 * Runs the end-of-encounter step. The party levels up when CanLevelUp allows it and its experience
 * meets the current level's threshold. It then checks for an activation that converts experience
 * into a potion token, and hands off to the end-of-turn state.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class EndOfEncounterStateController : StateController
	{
		public EndOfEncounterStateController(GameController gameController, State state)
			:base(gameController, state)
		{
		}

		public override void RunState(bool fromSavedGame)
		{
			if (CanLevelUp())
			{
				// For example, with 5 experience and a threshold of 5 the party levels up; with 4
				// it does not.
				if (CurrentExperiencePoints >= CurrentLevelController.ExperienceToLevelUp.Value)
				{
					LevelUp();
				}
			}
			CheckForConvertExperiencePointsToPotionTokenActivation();
		}

		public override StateController GetNextStateController()
		{
			return FindStateController(StateType.EndOfTurn);
		}

		public override string ToFriendlyString()
		{
			return "Dice are returned to the General Supply, and any \"end of encounter\" effects occur.";
		}
	}
}
