/*
 * When run, sets a challenge box's value, which may be null, by casting the box controller's model
 * to ChallengeBox and calling SetBoxValue.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SetChallengeBoxValueAction : GameAction
    {
        public ChallengeBoxController ChallengeBoxSettingValue { get; private set; }
        public int? ValueBeingSet { get; private set; }

        public SetChallengeBoxValueAction(GameController gameController, Game game, BaseController source, ChallengeBoxController box, int? value)
            : base(gameController, game, source)
        {
            this.ChallengeBoxSettingValue = box;
            this.ValueBeingSet = value;
        }

        public override void DoAction()
        {
            // A null model gives a null result and only a warning. A model of another type makes
            // this cast throw instead.
            ChallengeBox cbc = (ChallengeBox)this.ChallengeBoxSettingValue.BaseModel;
            if (cbc != null)
            {
                cbc.SetBoxValue(this.ValueBeingSet);
            }
            else
            {
                Log.Warning("SetChallengeBoxValueAction could not find the BaseModel of ChallengeBoxController: " + this.ChallengeBoxSettingValue.ToFriendlyString());
            }
        }

        public override string ToFriendlyString()
        {
            return "Set Challenge Box's value to " + this.ValueBeingSet + ": " + this.ChallengeBoxSettingValue.ToFriendlyString();
        }
    }
}
