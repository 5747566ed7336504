using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// This class produces notifications for when changes are made to dice capacity for challenge boxes. This class DOES NOT perform any game logic, it only produces notifications for views.
    /// </summary>
    public class SetChallengeBoxDiceCapacityAction : GameAction
    {
        /// <summary>
        /// This is the ChallengeBoxController that is having its dice capacity set.
        /// </summary>
        public ChallengeBoxController ChallengeBoxSettingDiceCapacity { get; private set; }

        /// <summary>
        /// This is the new dice capacity.
        /// </summary>
        public int? DiceCapacity { get; private set; }

        #region Constructors

        /// <summary>
        /// Only produces a notification for the view; DoAction changes nothing.
        /// </summary>
        public SetChallengeBoxDiceCapacityAction(GameController gameController, Game game, BaseController source, ChallengeBoxController box)
            : base(gameController, game, source)
        {
            ChallengeBoxSettingDiceCapacity = box;
            // Read once at construction, so the text reports the capacity the box had when the
            // action was created.
            DiceCapacity = gameController.GetChallengeBoxDiceCapacity(box);
        }

        #endregion Constructors


        public override void DoAction()
        {

        }

        public override string ToFriendlyString()
        {
            return "Set Challenge Box's Dice Capacity to " + this.DiceCapacity + ".";
        }
    }
}
