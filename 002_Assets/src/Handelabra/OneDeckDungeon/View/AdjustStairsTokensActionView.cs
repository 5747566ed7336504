/*
 * Keeps the stairs card's damage tokens in step with the engine: tokens are redrawn only when the
 * count after the action differs from the visible count or is null, then processing finishes.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class AdjustStairsTokensActionView : GameActionView
    {
        public HourglassView HourglassView;

        public override void DidPerformAction(GameAction action)
        {
            AdjustStairsTokensAction trueAction = action as AdjustStairsTokensAction;
            if (trueAction.NumberOfStairsTokensAfterAction != HourglassView.StairsCardView.NumberOfVisibleDamageTokens() || trueAction.NumberOfStairsTokensAfterAction == null)
            {
                Debug.Log("Adjust stairs tokens fixing stairs view: " + trueAction.StairsTokensAdjustment);
                HourglassView.StairsCardView.UpdateDamageTokens(true);
            }
            FinishProcessingGameAction(action);
        }
    }
}
