/*
 * Applies the party's chosen peril option to the current challenge, and describes that choice by
 * looking the option up by its index.
 */
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class SetPerilOptionAction : GameAction
	{
		public PerilController PerilController { get; private set; }
		public PerilOptionController PerilOptionBeingSet { 
			get {
				// Resolved on every read with ElementAt, which throws ArgumentOutOfRangeException
				// for an index outside the option list. Both text methods depend on it.
				return PerilController.PerilOptionControllers.ElementAt(PerilOptionIndexBeingSet);
			}
		}
		public int PerilOptionIndexBeingSet { get; private set; }

		public SetPerilOptionAction(GameController gameController, Game game, BaseController source,
			PerilController peril, int optionIndex)
			:base(gameController, game, source)
		{
			PerilController = peril;
			PerilOptionIndexBeingSet = optionIndex;
		}

		public override void DoAction()
		{
			// If ToPeril returns null, the option is silently not set.
			var challenge = FindChallenge(PerilController).ToPeril();

			if (challenge != null) {
				challenge.SetPerilOption(PerilOptionIndexBeingSet);
			}
		}

		public override string ToFriendlyString()
		{
			return "The party has chosen to take on this peril: " + PerilOptionBeingSet.ToFriendlyString();
		}

		public override string ToString()
		{
			return string.Format("[SetPerilOptionAction: PerilController={0}, PerilOptionBeingSet={1}, PerilOptionIndexBeingSet={2}]", PerilController, PerilOptionBeingSet, PerilOptionIndexBeingSet);
		}
	}
}
