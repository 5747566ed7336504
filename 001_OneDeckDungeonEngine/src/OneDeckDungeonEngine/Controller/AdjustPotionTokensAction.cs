/*
 * Moves potion tokens between the General Supply and either the party's pool or one Heroic Feat's
 * storage. DoAction first clamps the requested amount so that neither side drops below zero, then
 * changes the target and the supply by opposite amounts, and finally records the new counts. The
 * clamp overwrites PotionTokensAdjustment itself, so after DoAction that property, and the text
 * from ToFriendlyString, give the amount actually moved rather than the amount requested.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// This action adjusts the number of potion tokens, either the party's or those stored on a Heroic Feat, taking them from or returning them to the General Supply.
    /// </summary>
    public class AdjustPotionTokensAction : GameAction
    {
        public int PotionTokensAdjustment { get; private set; }
        /// <summary>
        /// Stays null unless DoAction moves a nonzero amount into or out of the party pool; it is
        /// never set when a Heroic Feat is the target.
        /// </summary>
        public int? NumberOfPotionTokensAfterAction { get; private set; }
        /// <summary>
        /// Set only when a Heroic Feat is the target and the clamped adjustment is nonzero.
        /// </summary>
        public int? NumberOfPotionTokensOnHeroicFeatAfterAction { get; private set; }
        /// <summary>
        /// Set on every nonzero adjustment, whichever side received or gave up the tokens.
        /// </summary>
        public int? NumberOfPotionTokensInGeneralSupplyAfterAction { get; private set; }
        /// <summary>
        /// When null, the party's own tokens are adjusted instead of a feat's storage.
        /// </summary>
        public HeroicFeatController AdjustOnHeroicFeatController { get; private set; }
        public bool IsAdjustingOnHeroicFeatController { get { return AdjustOnHeroicFeatController != null; } }

        /// <summary>
        /// A positive adjustment takes tokens from the supply and a negative one returns them; no
        /// clamping happens until DoAction runs.
        /// </summary>
        public AdjustPotionTokensAction(GameController gameController, Game game, BaseController source, int adjustment, HeroicFeatController adjustOnHeroicFeat)
            : base(gameController, game, source)
        {
            this.PotionTokensAdjustment = adjustment;
            this.AdjustOnHeroicFeatController = adjustOnHeroicFeat;
        }

        public override void DoAction()
        {
            int startAmount = GameController.NumberOfPotionTokens;
            // The starting amount is read from whichever side is the target and is used only by
            // the clamp for negative adjustments.
            if (AdjustOnHeroicFeatController != null)
            {
                startAmount = AdjustOnHeroicFeatController.NumberOfStoredPotionTokens;
            }

            // For example, a request of +3 while the supply holds 2 becomes +2.
            if (PotionTokensAdjustment > 0 && PotionTokensAdjustment > GeneralSupply.PotionTokens)
            {
                PotionTokensAdjustment = GeneralSupply.PotionTokens;
            }
            else if (PotionTokensAdjustment < 0 && startAmount + PotionTokensAdjustment < 0)
            {
                // For example, a request of -5 when the target holds 2 becomes -2, which empties
                // the target.
                PotionTokensAdjustment = -startAmount;
            }

            // An adjustment clamped to zero touches nothing and leaves all the after-action counts
            // null.
            if (PotionTokensAdjustment != 0)
            {
                // Adjust the heroic feat
                if (AdjustOnHeroicFeatController != null)
                {
                    (AdjustOnHeroicFeatController.BaseModel as HeroicFeat).Storage.AdjustPotionTokens(PotionTokensAdjustment);
                    NumberOfPotionTokensOnHeroicFeatAfterAction = AdjustOnHeroicFeatController.NumberOfStoredPotionTokens;
                }
                // Adjust the available potion tokens
                else
                {
                    Game.AdjustAvailablePotionTokens(PotionTokensAdjustment);
                    NumberOfPotionTokensAfterAction = NumberOfPotionTokens;
                }

                // Adjust the General Supply
                FindLocation(GeneralSupply).AdjustPotionTokens(-PotionTokensAdjustment);
                // The supply was changed by the negated amount, so giving +2 to the target takes 2
                // from the supply and the total number of tokens stays the same.
                NumberOfPotionTokensInGeneralSupplyAfterAction = GeneralSupply.PotionTokens;
            }
        }

        public override string ToFriendlyString()
        {
            if (AdjustOnHeroicFeatController != null)
            {
                // The total is read live when this runs, so a call made later shows the current
                // count rather than the count right after this action.
                return "The potion token count on " + AdjustOnHeroicFeatController.Title + " was adjusted by " + PotionTokensAdjustment.ToString() + ", bringing the total to " + AdjustOnHeroicFeatController.NumberOfStoredPotionTokens + ".";
            }
            else
            {
                return "The potion token count was adjusted by " + PotionTokensAdjustment.ToString() + ", bringing the total to " + NumberOfPotionTokens + ".";
            }
        }
    }
}
