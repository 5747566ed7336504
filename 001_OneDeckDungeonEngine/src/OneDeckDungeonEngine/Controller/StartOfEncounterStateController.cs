/*
 * Does nothing in RunState. It picks the next state from the current challenge: UseHeroicFeat for
 * combat, ChoosePerilOption for a peril. If the challenge is neither, it returns null and sets no
 * following state.
 */
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class StartOfEncounterStateController : StateController
	{
		#region Constructors

		public StartOfEncounterStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion
        #region Implemented Abstract Methods

        public override void RunState(bool fromSavedGame)
		{
		}

		public override StateController GetNextStateController()
		{
			StateController nextStateController = null;

			if (IsCurrentChallengeCombat())
			{
				nextStateController = FindStateController(StateType.UseHeroicFeat);
			}
			else if (IsCurrentChallengePeril())
			{
				nextStateController = FindStateController(StateType.ChoosePerilOption);
			}

			return nextStateController;
		}

		public override string ToFriendlyString()
		{
			return "Any \"start of encounter\" effects occur now.";
		}

		#endregion
	}
}
