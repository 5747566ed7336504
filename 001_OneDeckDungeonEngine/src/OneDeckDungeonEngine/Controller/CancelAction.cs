/*
 * Cancels another game action by marking it unsuccessful with SetSuccessful(false) instead of
 * undoing any of its effects. The log text wraps the cancelled action's own friendly string, so it
 * is only as descriptive as that action's message.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// A game action for canceling an already declared game action.
    /// </summary>
	public class CancelAction : GameAction
	{
		public GameAction GameActionBeingCancelled { get; private set; }
		
		public CancelAction(GameController gameController, Game game, BaseController source, GameAction cancelledAction) : base(gameController, game, source)
		{
			GameActionBeingCancelled = cancelledAction;
		}
		
		public override void DoAction()
		{
			GameActionBeingCancelled.SetSuccessful(false);
		}
		
		public override string ToFriendlyString()
		{
			return SourceString + " cancelled action: " + GameActionBeingCancelled.ToFriendlyString();
		}
	}
}
