/*
 * Refreshes the view of the challenge box whose armor was set, if one is found, then finishes
 * processing immediately.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class SetChallengeBoxArmorActionView : GameActionView
    {
        public override void DidPerformAction(GameAction action)
        {
            var set = action as SetChallengeBoxArmorAction;
            var boxView = GameViewController.FindChallengeBoxView(set.ChallengeBoxSettingArmor);
            if (boxView != null)
            {
                boxView.Refresh();
            }
            FinishProcessingGameAction(action);
        }
    }
}
