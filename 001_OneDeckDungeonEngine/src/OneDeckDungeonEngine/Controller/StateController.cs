/*
 * Base class for the state controllers. Each one wraps a single State model, and StateType and
 * BaseModel are read from it. The Base* methods call the overridable hooks, which lets outside
 * code run a state without reaching the subclass directly. Subclasses must supply RunState,
 * GetNextStateController and ToFriendlyString. EnterState, LeaveState and AfterAction do nothing
 * unless overridden.
 */
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public abstract class StateController : BaseController
	{
		public StateController(GameController gameController, State state)
            : base(gameController)
        {
			State = state;
        }

        public void BaseRunState(bool fromSavedGame)
        {
            RunState(fromSavedGame);
        }

        public void BaseEnterState()
        {
            EnterState();
        }

        public virtual void EnterState()
        {
        }

        public virtual void LeaveState()
		{
		}

		public virtual void AfterAction(GameAction gameAction)
		{
		}

		public override string ToString()
		{
			return string.Format("[StateController: State={0}]", State);
		}

        public bool IsStateType(StateType stateType)
        {
            return StateType == stateType;
        }

        public bool IsState(State state)
        {
            return State == state;
        }

		public abstract void RunState(bool fromSavedGame);
		public abstract StateController GetNextStateController();
		public abstract string ToFriendlyString();
		#region Properties
		public State State { get; protected set; }
		/// <summary>
		/// Reads through State, so it throws if the controller was built with a null state.
		/// </summary>
		public StateType StateType { get { return State.StateType; } }
		public override BaseModel BaseModel { get { return State; } }
        /// <summary>
        /// Defaults to true; the turn-phase controllers in this document override it to false.
        /// </summary>
        public virtual bool IsBossState => true;
        #endregion
    }
}
