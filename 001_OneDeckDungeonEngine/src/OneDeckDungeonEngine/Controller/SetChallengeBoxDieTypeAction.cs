/*
 * Action that sets the die type of a challenge box's underlying model, or clears it with a null
 * type. If the box controller has no model, the action only logs a warning and nothing changes.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class SetChallengeBoxDieTypeAction : GameAction
	{
		public ChallengeBoxController ChallengeBoxSettingDieType { get; private set; }
		public DieType? DieTypeBeingSet { get; private set; }

		public SetChallengeBoxDieTypeAction(GameController gameController, Game game, BaseController source, ChallengeBoxController box, DieType? newDieType)
			: base(gameController, game, source)
		{
			this.ChallengeBoxSettingDieType = box;
			this.DieTypeBeingSet = newDieType;
		}

		public override void DoAction()
		{
			// An explicit cast: a non-null model of another type throws here instead of reaching
			// the warning.
			ChallengeBox challengeBox = (ChallengeBox)this.ChallengeBoxSettingDieType.BaseModel;
			if (challengeBox != null)
			{
				challengeBox.SetDieType(this.DieTypeBeingSet);
			}
			else
			{
				Log.Warning("SetChallengeBoxDieTypeAction could not find the BaseModel of ChallengeBoxController: " + this.ChallengeBoxSettingDieType.ToFriendlyString());
			}
		}

		public override string ToFriendlyString()
		{
			return "Set Challenge Box's DieType to " + DieTypeBeingSet + ": " + ChallengeBoxSettingDieType.ToFriendlyString();
		}
	}
}
