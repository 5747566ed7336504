/*
 * Applies the consequences of uncovered boxes, but skips this when resuming from a save.
 * Afterwards a boss challenge goes to StrikeTheBoss and any other challenge goes to ClaimLoot.
 */
using System.Linq;
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class SufferConsequencesStateController : StateController
	{
		#region Constructors

		public SufferConsequencesStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion

        #region Implemented Abstract Methods

        public override void RunState(bool fromSavedGame)
		{
			// Skipped on resume so consequences already applied before the save are not applied
			// again.
			if (!fromSavedGame)
			{
				SufferConsequences();
			}
		}

		public override StateController GetNextStateController()
		{
			if (IsCurrentChallengeBoss())
			{
				return FindStateController(StateType.StrikeTheBoss);
			}
			else
			{
				return FindStateController(StateType.ClaimLoot);
			}
		}

		public override string ToFriendlyString()
		{
			return "Heroes suffer consequences from any uncovered challenge boxes.";
		}

		#endregion
	}
}
