/*
 * Records a change to a challenge box's value as a game action. The constructor captures the box,
 * its value before the change and the amount. DoAction then reads the box's current BoxValue so
 * that ToFriendlyString can report both the old and the new value.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class AdjustChallengeBoxValueAction : GameAction
	{
		public ChallengeBoxController ChallengeBoxBeingAdjusted { get; private set; }

		public int? ChallengeBoxValueBeforeAdjustment { get; private set; }

		public int ChallengeBoxValueAdjustment { get; private set; }

        public int? ChallengeBoxValueAfterAction { get; private set; }

        public AdjustChallengeBoxValueAction(GameController gameController, Game game, BaseController source, ChallengeBoxController challengeBox, int? valueBeforeAdjustment, int adjustment)
			: base(gameController, game, source)
		{
			this.ChallengeBoxBeingAdjusted = challengeBox;
			this.ChallengeBoxValueBeforeAdjustment = valueBeforeAdjustment;
            this.ChallengeBoxValueAdjustment = adjustment;
        }

		public override void DoAction()
		{
            // This only reads the box's value. Until it has run, ToFriendlyString shows an empty
            // new value.
            this.ChallengeBoxValueAfterAction = ChallengeBoxBeingAdjusted.BoxValue;
		}

		public override string ToFriendlyString()
		{
			// A box without a die type is reported as "Any".
			var dieType = ChallengeBoxBeingAdjusted.DieType.HasValue ? "" + ChallengeBoxBeingAdjusted.DieType.Value : "Any";
			return "Challenge box " + dieType + " " + ChallengeBoxValueBeforeAdjustment + " was changed to BoxValue " + ChallengeBoxValueAfterAction + ".";
		}
		//end class
	}
	//end namespace
}
