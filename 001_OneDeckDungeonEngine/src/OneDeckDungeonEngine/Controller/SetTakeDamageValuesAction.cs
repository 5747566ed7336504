/*
 * Overwrites the damage amount on a TakeDamageAction with an absolute wound value rather than
 * adding to it. For example, an action carrying 4 damage set with wounds 1 ends up with 1.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// A game action for Set Take Damge Values. Used by Dreadfire boss.
    /// </summary>
	public class SetTakeDamageValuesAction : GameAction
	{
		public TakeDamageAction TakeDamageAction { get; private set; }
		public int WoundsValue { get; private set; }
		
		public SetTakeDamageValuesAction(GameController gameController, Model.Game game, BaseController source, TakeDamageAction action, int wounds) : base(gameController, game, source)
		{
			TakeDamageAction = action;
			WoundsValue = wounds;
		}
		
		public override void DoAction()
		{
			// Replaces the amount outright; whatever the action held before is discarded.
			TakeDamageAction.SetAmountOfDamage(WoundsValue);		
		}
		
		public override string ToFriendlyString()
		{
			return "Setting the TakeDamageAction wounds to " + WoundsValue + ".";
		}
	}
}
