/*
 * After a challenge box's dice capacity changes, repositions the dice already placed in its view
 * against the active dice boxes. It then finishes processing immediately.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;
using System.Linq;

namespace Handelabra.OneDeckDungeon.View
{
    public class SetChallengeBoxDiceCapacityActionView : GameActionView
    {
        public override void DidPerformAction(GameAction action)
        {
            var set = action as SetChallengeBoxDiceCapacityAction;

            // An empty box has no placed dice to move, so the view lookup is skipped.
            if (set.ChallengeBoxSettingDiceCapacity.Dice.Count() > 0)
            {
                var boxView = GameViewController.FindChallengeBoxView(set.ChallengeBoxSettingDiceCapacity);
                if (boxView != null)
                {
                    boxView.UpdatePlacedDiceLocations(GameViewController.ActiveDiceBoxes);
                }
            }

            FinishProcessingGameAction(action);
        }
    }
}
