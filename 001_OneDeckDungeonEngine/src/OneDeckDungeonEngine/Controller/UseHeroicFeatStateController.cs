/*
 * Offers a heroic feat to each hero that ShouldActivateHeroicFeat approves. If at least one feat
 * was offered, a Continue is added so the heroes can decline. If none was offered, no Continue is
 * created. Play then moves to GatherDice.
 */
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class UseHeroicFeatStateController : StateController
	{
		#region Constructors

		public UseHeroicFeatStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion
        #region Implemented Abstract Methods

        public override void RunState(bool fromSavedGame)
		{
			var anyActivations = false;

			foreach (var hcc in HeroCardControllers)
			{
				if (ShouldActivateHeroicFeat(hcc))
				{
					ActivateHeroicFeat(hcc.HeroicFeatController, HeroicFeatReason.HeroicFeatState);

					anyActivations = true;
				}
			}

			if (anyActivations)
			{
				// The skip option exists only when some feat is on offer.
				ActivateContinue(false, ContinueReason.SkipUseHeroicFeat);
			}
		}

		public override StateController GetNextStateController()
		{
			return FindStateController(StateType.GatherDice);
		}

		public override string ToFriendlyString()
		{
			return "Heroes choose whether or not to use their heoric feats, or if they want to use their heroic dice.";
		}

		#endregion
	}
}
