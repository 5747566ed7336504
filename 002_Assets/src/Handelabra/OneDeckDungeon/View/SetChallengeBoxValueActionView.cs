/*
 * Refreshes the view of the challenge box whose value was set, if one is found, then finishes
 * processing immediately.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class SetChallengeBoxValueActionView : GameActionView
    {
        public override void DidPerformAction(GameAction action)
        {
            var set = action as SetChallengeBoxValueAction;

            var boxView = GameViewController.FindChallengeBoxView(set.ChallengeBoxSettingValue);
            if (boxView != null)
            {
                boxView.Refresh();
            }

            FinishProcessingGameAction(action);
        }
    }
}
