/*
 * Ends a round by returning encounter dice to the general supply. It then always moves to
 * StartOfRound, so StrikeTheBoss, EndOfRound and StartOfRound repeat as a loop for boss rounds.
 */
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class EndOfRoundStateController : StateController
	{
		#region Constructors

		public EndOfRoundStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion
        #region Implemented Abstract Methods

        public override void RunState(bool fromSavedGame)
		{
			ReturnAllEncounterDiceToGeneralSupply();
		}

		public override StateController GetNextStateController()
		{
			return FindStateController(StateType.StartOfRound);
		}

		public override string ToFriendlyString()
		{
			return "Dice are returned to the general supply and any end-of-round effects occur.";
		}

		#endregion
	}
}
