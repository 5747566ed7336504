/*
 * Closes a turn. If the party is in a room it leaves first, and only then checks whether the
 * stairs card is visible to allow descending. Play then moves to StartOfTurn. IsBossState is
 * false, which marks this as a non-boss state.
 */
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class EndOfTurnStateController : StateController
	{
		#region Constructors

		public EndOfTurnStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion

        #region Properties

        public override bool IsBossState => false;

        #endregion
        #region Implemented Abstract Methods

        public override void RunState(bool fromSavedGame)
		{
			if (IsInRoom())
			{
				LeaveRoom();
			}

			AllowPartyToDescendIfStairsCardVisible();
		}

		public override StateController GetNextStateController()
		{
			return FindStateController(StateType.StartOfTurn);
		}

		public override string ToFriendlyString()
		{
			return "Any \"end of turn\" effects occur.";
		}

		#endregion
	}
}
