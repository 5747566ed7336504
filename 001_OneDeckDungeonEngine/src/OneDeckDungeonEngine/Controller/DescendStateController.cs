/*
 * The descend step does nothing in RunState. It is only a stop in the state sequence and always
 * hands control to StartOfFloor, which begins the next floor.
 */
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class DescendStateController : StateController
	{
		#region Constructors

		public DescendStateController(GameController gameController, State state)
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
			return FindStateController(StateType.StartOfFloor);
		}

		public override string ToFriendlyString()
		{
			return "Heroes descend to the next floor. Any end-of-floor effects also take place.";
		}

		#endregion
	}
}
