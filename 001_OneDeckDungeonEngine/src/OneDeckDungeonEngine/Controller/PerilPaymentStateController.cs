/*
 * Pays the time cost of the chosen peril option, then always moves to UseHeroicFeat. Time is spent
 * only when an option is selected, its CostTime has a value, and that value is above zero. A null,
 * zero or negative cost pays nothing.
 */
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class PerilPaymentStateController : StateController
	{
		#region Constructors
		
		public PerilPaymentStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion
        #region Implemented Abstract Methods

        public override void RunState(bool fromSavedGame)
		{
			if (CurrentPerilOptionController != null)
			{
				if (CurrentPerilOptionController.CostTime.HasValue)
				{
					if (CurrentPerilOptionController.CostTime.Value > 0)
					{
						// spend some time
						SpendTime(CurrentPerilOptionController.CostTime.Value, SpendTimeReason.PerilPayment);
					}
				}
			}
		}

		public override StateController GetNextStateController()
		{
			return FindStateController(StateType.UseHeroicFeat);
		}

		public override string ToFriendlyString()
		{
			return "If the peril has a time cost associated with it, it is paid now.";
		}

		#endregion
	}
}
