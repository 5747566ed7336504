/*
 * Refreshes the on-screen challenge box after its value changes: the action's box is looked up,
 * redrawn only when a view exists, then processing finishes.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{

    public class AdjustChallengeBoxValueActionView : GameActionView
    {

        public override void DidPerformAction(GameAction action)
        {
            var trueAction = action as AdjustChallengeBoxValueAction;
            var view = GameViewController.FindChallengeBoxView(trueAction.ChallengeBoxBeingAdjusted);
            if(view != null)
            {
                view.Refresh();
            }
            FinishProcessingGameAction(action);
        }

    }

}
