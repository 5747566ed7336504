/*
 * Wraps one option of a peril and exposes its title, time cost and loot type. It keeps a link to
 * the owning peril controller and one challenge box controller, which is created from the option's
 * challenge box at construction. ToString and ToFriendlyString format these values for logs and
 * display.
 */
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class PerilOptionController : BaseController
    {
        private PerilOption PerilOption { get; set; }
        public override Model.BaseModel BaseModel
        {
            get { return PerilOption; }
        }

        #region Cached Properties

        public PerilController OwnerPerilController { get; private set; }

        public string Title { get { return PerilOption.Title; } }
        public int? CostTime { get { return PerilOption.CostTime; } }
        public ChallengeBoxController ChallengeBoxController { get; private set; }

        public LootType? LootType { get { return PerilOption.LootType; } }

        #endregion

        public PerilOptionController(GameController gameController, PerilOption perilOption, PerilController ownerPerilController)
            : base(gameController)
        {
            this.PerilOption = perilOption;
            OwnerPerilController = ownerPerilController;
            // The single challenge box is wrapped as a one-item sequence so the shared factory can
            // be used. The first result, or null, is kept.
            this.ChallengeBoxController = CreateChallengeBoxControllers(perilOption.ChallengeBox.ToEnumerable()).FirstOrDefault();
        }
        public override string ToString()
        {
            return string.Format(
                "[PerilOptionController: OwnerPerilController={0}, Title={1}, CostTime={2}, ChallengeBoxController={3}]", 
                OwnerPerilController.Identifier, Title, CostTime, ChallengeBoxController);
        }
        /// <summary>
        /// Gives text such as "Title (2 Time) [DieType BoxValue]". A null CostTime leaves the
        /// number blank, and ChallengeBoxController must not be null here.
        /// </summary>
        public string ToFriendlyString()
        {
            return Title + " (" + CostTime + " Time) [" + ChallengeBoxController.DieType + " " + ChallengeBoxController.BoxValue + "]";
        }
    }
}
