using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	/// <summary>
	/// Redirects a pending state change to a different target state.
	/// </summary>
	public class SkipStateAction : GameAction
	{
		public ChangeStateAction ChangeStateAction { get; private set; }

		/// <summary>
		/// ToStateController of the ChangeStateAction.
		/// We store this here since the ChangeStateAction cannot preserve the state controllers, as they get thrown away as the state changes.
		/// </summary>
		public StateController StateBeingSkipped { get; private set; }

		public StateController NewToStateController { get; private set; }

		public SkipStateAction(GameController gameController, Game game, BaseController source, ChangeStateAction changeStateAction, StateController newToStateController)
            : base(gameController, game, source)
        {
			this.ChangeStateAction = changeStateAction;
			// Captured in the constructor, before DoAction replaces ToStateController, so the
			// skipped state is still available to ToFriendlyString afterwards.
			this.StateBeingSkipped = changeStateAction.ToStateController;
			this.NewToStateController = newToStateController;
        }

        public override void DoAction()
        {
			this.ChangeStateAction.SetToStateController(NewToStateController);
        }

        public override string ToFriendlyString()
        {
			// Both state controllers must be non-null here.
			return "Skipping over state " + this.StateBeingSkipped.StateType + " to state " + this.NewToStateController.StateType + ".";
        }
	}
}
