/*
 * A placeholder step with no RunState work. It always passes control to StartOfTurn, so a new
 * floor begins with a turn.
 */
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class StartOfFloorStateController : StateController
	{
		#region Constructors

		public StartOfFloorStateController(GameController gameController, State state)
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
			return FindStateController(StateType.StartOfTurn);
		}

		public override string ToFriendlyString()
		{
			return "Any \"start of floor\" effects occur.";
		}

		#endregion
	}
}
