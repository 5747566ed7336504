/*
 * Moves poison tokens from one location to another as a game action. DoAction clamps the request
 * to what the source holds, adjusts both model locations and records each side's count afterwards.
 * The friendly string names the source effect when there is one. After the action, if tokens were
 * drawn from the general supply to a hero-owned location and the supply ran short, that hero takes
 * damage equal to the shortfall.
 */
using System;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class MovePoisonTokensAction : GameAction
    {
        public LocationController FromLocationController { get; private set; }

        public LocationController ToLocationController { get; private set; }

        /// <summary>
        /// Amount asked for, which may be more than the source holds.
        /// </summary>
        public int PoisonTokensToMove { get; private set; }

        /// <summary>
        /// Amount really moved, set in DoAction; the shortfall in AfterAction is measured against
        /// it.
        /// </summary>
        public int PoisonTokensActuallyMoved { get; private set; }

        /// <summary>
        /// Snapshots of both counts after the move, left null until DoAction runs.
        /// </summary>
        public int? NumberOfPoisonTokensAtFromLocationAfterAction { get; private set; }

        public int? NumberOfPoisonTokensAtToLocationAfterAction { get; private set; }

        public MovePoisonTokensReason MovePoisonTokensReason { get; private set; }

        public MovePoisonTokensAction(
            GameController gameController, 
            Game game, 
            BaseController source, 
            LocationController fromLocation, 
            LocationController toLocation, 
            int tokensToMove,
            MovePoisonTokensReason reason) : base(gameController, game, source)
        {
            FromLocationController = fromLocation;
            ToLocationController = toLocation;
            PoisonTokensToMove = tokensToMove;
            MovePoisonTokensReason = reason;            
        }

        public override void DoAction()
        {
            // Clamps to the source's count: asking for 3 with 2 available moves 2.
            PoisonTokensActuallyMoved = Math.Min(PoisonTokensToMove, FromLocationController.PoisonTokens);
            // A negative request survives the Min step, since Min(-1, 2) is -1, so this floor
            // turns it into 0.
            PoisonTokensActuallyMoved = Math.Max(0, PoisonTokensActuallyMoved);
            Location from = FindLocation(FromLocationController);
            Location to = FindLocation(ToLocationController); 
            // Both model locations must be found; the paired adjustments then take from one side
            // exactly what they add to the other.
            if (from != null && to != null)
            {
                from.AdjustPoisonTokens(-PoisonTokensActuallyMoved);
                to.AdjustPoisonTokens(PoisonTokensActuallyMoved);
            }
            // Counts are read from the controllers after adjusting so listeners see the result of
            // the move.
            NumberOfPoisonTokensAtFromLocationAfterAction = FromLocationController.PoisonTokens;
            NumberOfPoisonTokensAtToLocationAfterAction = ToLocationController.PoisonTokens;
        }

        public override string ToFriendlyString()
        {
            string message = "Moved ";
            // With a source effect the message becomes, for example, its identifier followed by
            // moved 2 poison tokens.
            if (SourceEffectController != null)
            {
                message = SourceEffectController.Identifier + " moved ";
            }
            return message + PoisonTokensActuallyMoved + " poison tokens from " + FromLocationController.Name + " to " + ToLocationController.Name + ".";
        }

        protected override void AfterAction()
        {
            // Example: asking for 3 when the supply holds 1 moves 1, so poisonMissing is 2.
            int poisonMissing = PoisonTokensToMove - PoisonTokensActuallyMoved;
            // The shortfall turns into damage only when drawing from the general supply into a
            // location owned by a hero; that hero takes it as not-enough-poison-tokens damage.
            if (FromLocationController == GeneralSupply && ToLocationController.OwnerHeroCardController != null && poisonMissing > 0)
            {
                TakeDamage(poisonMissing, TakeDamageReason.NotEnoughPoisonTokens, ToLocationController.OwnerHeroCardController);
            }
        }
    }

}
