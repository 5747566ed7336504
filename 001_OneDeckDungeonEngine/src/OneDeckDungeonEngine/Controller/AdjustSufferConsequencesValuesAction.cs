/*
 * Applies signed wound, time and poison adjustments to a pending SufferConsequencesAction and
 * records the values for its log text. The before values are captured at construction. The after
 * values are only read once DoAction has run. Null or zero adjustments are not applied.
 */
using System.Collections.Generic;
namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class AdjustSufferConsequencesValuesAction : GameAction
	{
		public SufferConsequencesAction SufferConsequencesAction { get; private set; }
		public int? WoundsAdjustment { get; private set; }
		public int? TimeAdjustment { get; private set; }
		public int? PoisonAdjustment { get; private set; }
		
		/// <summary>
		/// Null until DoAction runs, so a message built earlier shows nothing after "to".
		/// </summary>
		public int? WoundConsequencesAfterAction { get; private set; }
		public int? TimeConsequencesAfterAction { get; private set; }
		public int? PoisonConsequencesAfterAction { get; private set; }
		public int WoundConsequencesBeforeAction { get; private set; }
		public int TimeConsequencesBeforeAction { get; private set; }
		public int PoisonConsequencesBeforeAction { get; private set; }
		
		public AdjustSufferConsequencesValuesAction(GameController gameController, Model.Game game, BaseController source, SufferConsequencesAction suffer, int? woundsAdjustment, int? timeAdjustment, int? poisonAdjustment) : base(gameController, game, source)
		{
			SufferConsequencesAction = suffer;
			WoundsAdjustment = woundsAdjustment;
			TimeAdjustment = timeAdjustment;
			PoisonAdjustment = poisonAdjustment;
			// Captured when the action is built, not when it runs. Any change to the suffer action
			// in between shows up only in the after values.
			WoundConsequencesBeforeAction = suffer.WoundConsequences;
			TimeConsequencesBeforeAction = suffer.TimeConsequences;
			PoisonConsequencesBeforeAction = suffer.PoisonConsequences;
		}
		
		public override void DoAction()
		{
			// A zero adjustment is skipped here but still listed by ToFriendlyString, which checks
			// only HasValue.
			if(WoundsAdjustment.HasValue && WoundsAdjustment.Value != 0)
			{
				SufferConsequencesAction.AdjustWoundsConsequence(WoundsAdjustment.Value);
			}
			if(TimeAdjustment.HasValue && TimeAdjustment.Value != 0)
			{
				SufferConsequencesAction.AdjustTimeConsequence(TimeAdjustment.Value);
			}
			if(PoisonAdjustment.HasValue && PoisonAdjustment.Value != 0)
			{
				SufferConsequencesAction.AdjustPoisonConsequence(PoisonAdjustment.Value);
			}
			
			// Read back from the suffer action after all adjustments, so they reflect whatever the
			// Adjust methods actually did.
			WoundConsequencesAfterAction = SufferConsequencesAction.WoundConsequences;
			TimeConsequencesAfterAction = SufferConsequencesAction.TimeConsequences;
			PoisonConsequencesAfterAction = SufferConsequencesAction.PoisonConsequences;
		}
		
		public override string ToFriendlyString()
		{
			// One entry per non-null adjustment, for example "wounds by 1 (from 2 to …)", then
			// joined into a single sentence after the source effect's title.
			List<string> adjustments = new List<string>();
			if(WoundsAdjustment.HasValue)
			{
				adjustments.Add("wounds by " + WoundsAdjustment.Value + " (from " + WoundConsequencesBeforeAction + " to " + WoundConsequencesAfterAction + ")");
			}
			if(TimeAdjustment.HasValue)
			{
				adjustments.Add("time by " + TimeAdjustment.Value + " (from " + TimeConsequencesBeforeAction + " to " + TimeConsequencesAfterAction + ")");
			}
			if(PoisonAdjustment.HasValue)
			{
				adjustments.Add("poison by " + PoisonAdjustment.Value + " (from " + PoisonConsequencesBeforeAction + " to " + PoisonConsequencesAfterAction + ")");
			}
			
			return SourceEffect.Title + " adjusts SufferConsequences " + adjustments.ToCommaList(true, false) + ".";
		}
	}
}
