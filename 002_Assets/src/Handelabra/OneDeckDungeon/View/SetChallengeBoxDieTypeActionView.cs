/*
 * Changes the challenge box view's background to match the die type being set, then finishes
 * processing immediately.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class SetChallengeBoxDieTypeActionView : GameActionView
    {
        public override void DidPerformAction(GameAction action)
        {
            var setDieType = action as SetChallengeBoxDieTypeAction;

            var boxView = GameViewController.FindChallengeBoxView(setDieType.ChallengeBoxSettingDieType);
            if (boxView != null)
            {
                // DieTypeBeingSet is read with .Value, so it must hold a value whenever a box view
                // is found.
                boxView.UpdateBackgroundSprite(setDieType.DieTypeBeingSet.Value);
            }

            FinishProcessingGameAction(action);
        }
    }
}
