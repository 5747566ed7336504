/*
 * A game action that sets or clears the armor flag on a challenge box. The box and the new flag
 * are fixed at construction. DoAction casts the controller's BaseModel to ChallengeBox and calls
 * SetIsArmor, or logs a warning when there is no model.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SetChallengeBoxArmorAction : GameAction
    {
        /// <summary>
        /// This is the ChallengeBoxController that is having its armor set.
        /// </summary>
        public ChallengeBoxController ChallengeBoxSettingArmor { get; private set; }

        public bool IsArmorBeingSet { get; private set; }

        #region Constructors

        public SetChallengeBoxArmorAction(GameController gameController, Game game, BaseController source, ChallengeBoxController box, bool isArmor)
            : base(gameController, game, source)
        {
            ChallengeBoxSettingArmor = box;
            IsArmorBeingSet = isArmor;
        }

        #endregion Constructors


        public override void DoAction()
        {
            ChallengeBox box = (ChallengeBox)ChallengeBoxSettingArmor.BaseModel;
            // The explicit cast gives null only when BaseModel is null; a model of another type
            // throws instead of reaching the warning.
            if (box != null)
            {
                box.SetIsArmor(IsArmorBeingSet);
            }
            else
            {
                Log.Warning("SetChallengeBoxArmorAction could not find the BaseModel of ChallengeBoxController: " + ChallengeBoxSettingArmor.ToFriendlyString());
            }
        }

        public override string ToFriendlyString()
        {
            return "Set Challenge Box's IsArmor to " + IsArmorBeingSet.ToString() + ": " + ChallengeBoxSettingArmor.ToFriendlyString();
        }
    }
}
