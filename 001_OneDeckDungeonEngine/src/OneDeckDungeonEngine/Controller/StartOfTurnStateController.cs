using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class StartOfTurnStateController : StateController
	{
		#region Constructors

		public StartOfTurnStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion

        #region Properties
        
        public override bool IsBossState => false;
        public bool WasStairsVisibleAtStartOfState
		{
			// Defaults to false when unset.
			get { return GetPropertyBool("WasStairsVisibleAtStartOfState", false) == true; }
			set { SetPropertyBool("WasStairsVisibleAtStartOfState", value); }
		}

		#endregion
		#region Implemented Abstract Methods

		public override void EnterState()
		{
			// Captured in EnterState, which runs before RunState, so it records visibility before
			// anything this turn changes.
			WasStairsVisibleAtStartOfState = IsStairsCardVisible;
		}

		public override void RunState(bool fromSavedGame)
		{
			// The turn index rises first, then each turn costs a fixed 2 time.
			GameController.IncreaseTurnIndex();

			SpendTime(2, SpendTimeReason.StartingTurn);

			if (!WasStairsVisibleAtStartOfState)
			{
				// do this because if the stairs card wasn't visible, doesn't matter what would have happened while you were in the room
				// (which may have included moving to it, dropping a light source, switching lanterns, etc.)
				// NOTE: this would fail if something could move the stairs card under a light-based room card (i.e. curse of darkness)
				AllowPartyToDescendIfStairsCardVisible();
			}
		}

		public override StateController GetNextStateController()
		{
			return FindStateController(StateType.ChooseDungeonOption);
		}

		public override string ToFriendlyString()
		{
            return "Any \"start of turn\" effects occur, including paying 2 time.";
		}

		#endregion
	}
}
