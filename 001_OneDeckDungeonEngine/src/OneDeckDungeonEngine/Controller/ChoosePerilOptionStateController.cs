/*
 * Offers the options of the current peril when the current challenge is a peril. Otherwise it logs
 * a warning and offers nothing. In both cases the next state is PerilPayment, where any time cost
 * of the chosen option is paid.
 */
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class ChoosePerilOptionStateController : StateController
	{
		#region Constructors
		
		public ChoosePerilOptionStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion

        #region Implemented Abstract Methods

        public override void RunState(bool fromSavedGame)
		{
			if (IsCurrentChallengePeril())
			{
				ActivatePerilOptions(CurrentChallengeController.ToPeril());
			}
			else
			{
				Log.Warning("Somehow ended up in the ChoosePerilOptionStateController, but the challenge is either null or not a peril!");
			}
		}

		public override StateController GetNextStateController()
		{
			return FindStateController(StateType.PerilPayment);
		}

		public override string ToFriendlyString()
		{
			return "Heroes choose which peril option they wish to attempt.";
		}

		#endregion
	}
}
