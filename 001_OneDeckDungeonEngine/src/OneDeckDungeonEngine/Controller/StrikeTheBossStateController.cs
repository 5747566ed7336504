/*
 * Damages the boss by the skulls on fully covered challenge boxes. A partly covered box adds
 * nothing. Example: covered boxes with 2 and 1 skulls plus an uncovered 3-skull box give 3 damage.
 * No strike happens when the total is 0. Play then moves to EndOfRound.
 */
using System.Linq;
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class StrikeTheBossStateController : StateController
	{
		#region Constructors

		public StrikeTheBossStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion
        #region Implemented Abstract Methods

        public override void RunState(bool fromSavedGame)
		{
			// add up the SKULLs on all covered challenge boxes...that's how much damage the boss takes
			var damageToBoss = ActiveChallengeBoxesForCurrentChallenge
				.Where(cbc => cbc.IsFullyCovered)
				.Select(cbc => cbc.ConsequenceSkulls)
				.Sum();
			
			if (damageToBoss > 0)
			{
				StrikeBoss(damageToBoss);
			}
		}

		public override StateController GetNextStateController()
		{
			return FindStateController(StateType.EndOfRound);
		}

		public override string ToFriendlyString()
		{
			return "For each SKULL covered on the card, the boss takes a wound!";
		}

		#endregion
	}
}
