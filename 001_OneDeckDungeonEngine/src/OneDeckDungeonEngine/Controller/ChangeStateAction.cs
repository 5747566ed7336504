using Handelabra;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class ChangeStateAction : GameAction
	{
		#region Constructors

		public ChangeStateAction(GameController gameController, Game game, BaseController source, StateController toStateController)
            : base(gameController, game, source)
        {
            // The source state is captured when the action is built, not when it runs.
            FromStateController = this.GameController.CurrentStateController;
            ToStateController = toStateController;
        }
        
		public ChangeStateAction(GameController gameController, Game game, FlowInfo flowInfo)
            : base(gameController, game, flowInfo)
        {
            // Rebuilds a recorded transition from flow info; either lookup may yield null.
            FromStateController = FindStateController(flowInfo.FromState);
            ToStateController = FindStateController(flowInfo.ToState);
        }

        public override void DoAction()
        {
			State fromState = FromStateController != null ? FromStateController.State : null;
			State toState = ToStateController != null ? ToStateController.State : null;

			if (toState != null)
			{
				// Flow info is recorded only when there is a target state.
				FlowInfo = Game.AddChangeStateFlowInfo(null, fromState, toState);
			}

			// Activations are cleared before the old state is left, so nothing from it stays
			// selectable.
			DeactivateAll(true);

			if (ToStateController != null)
			{
				if (FromStateController != null)
				{
					// Order matters: leave the old state, switch Game to the new one, clear the
					// override, then enter. EnterState therefore sees the new state as current.
					FromStateController.LeaveState();
				}
				Game.SetCurrentState(ToStateController.State);
				// A pending override applies to one transition only.
				Game.SetOverrideNextState(null);
				ToStateController.BaseEnterState();
			}
			else
			{
				Log.Error("SetCurrentState called with a null state!");
			}
		}

		/// <summary>
		/// Replaying from flow info changes nothing; only DoAction() performs the switch.
		/// </summary>
		public override void DoAction(FlowInfo flowInfo)
		{
		}

		public override string ToString()
		{
			var from = FromStateController == null ? "null" : FromStateController.StateType.ToString();
			var to = ToStateController == null ? "null" : ToStateController.StateType.ToString();

			return string.Format("[ChangeStateAction: From={0}, To={1}, Enter={2}]", from, to, IsContinuingGame);
		}

		public override string ToFriendlyString()
		{
			var fromString = FromStateController != null ? $"from the {FromStateController.StateType} state " : "";
			
			return $"Went {fromString}to the {ToStateController.StateType} state.";
		}

		public override bool ShouldSaveAfterAction()
		{
			return true;
		}

		#endregion

		#region Properties

		public StateController FromStateController { get; private set; }
		public StateController ToStateController { get; private set; }

		#endregion
		
        /// <summary>
        /// Retargets the transition; only effective before DoAction runs.
        /// </summary>
        public void SetToStateController(StateController stateController)
        {
            ToStateController = stateController;
        }
    }
}
