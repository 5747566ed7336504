/*
 * Adjusts the stairs card's token count by a signed amount and reports the new total with a
 * singular or plural noun. The constructor clamps the amount so the count cannot be taken below
 * zero.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class AdjustStairsTokensAction : GameAction
    {
        public Int32 StairsTokensAdjustment { get; private set; }

        public Int32? NumberOfStairsTokensAfterAction { get; private set; }

        public AdjustStairsTokensAction(GameController gameController, Model.Game game, BaseController source, Int32 adjustment)
            : base(gameController, game, source)
        {
            // A removal is capped at the tokens present. With 2 tokens, an adjustment of -5
            // becomes -2, while positive adjustments pass through unchanged.
            adjustment = Math.Max(-this.Game.StairsCard.TokenCount, adjustment);

            this.StairsTokensAdjustment = adjustment;
            this.NumberOfStairsTokensAfterAction = this.NumberOfStairsTokens;
        }

        public override void DoAction()
        {
            this.Game.StairsCard.AdjustTokens(this.StairsTokensAdjustment);
        }

        public override String ToFriendlyString()
        {
            String tokenTerm = this.NumberOfStairsTokens.ToString_SingularOrPlural("token", "tokens");

            return String.Concat("Stairs tokens adjusted by ", this.StairsTokensAdjustment, ", for a total of ", this.NumberOfStairsTokens, " stairs ", tokenTerm, ".", " [", this.SourceString, "]");
        }
    }
}
