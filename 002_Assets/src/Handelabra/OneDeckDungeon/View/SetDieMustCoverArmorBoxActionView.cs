/*
 * Updates the material of the die whose must-cover-armor-box setting changed, skipping a die with
 * no view, then finishes processing immediately.
 */
using DiceMaster;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class SetDieMustCoverArmorBoxActionView : GameActionView
    {
        public override void DidPerformAction(GameAction action)
        {
            var set = action as SetDieMustCoverArmorBoxAction;
            var dieView = GameViewController.FindDie(set.DieBeingSet);
            if (dieView != null)
            {
                dieView.GetComponent<GameDie>().UpdateMaterial();
            }
            FinishProcessingGameAction(action);
        }
    }
}
