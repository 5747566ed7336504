/*
 * Updates the material of the die whose must-spend-on-skill setting changed, skipping a die with
 * no view, then finishes processing immediately.
 */
using DiceMaster;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class SetDieMustSpendOnSkillActionView : GameActionView
    {
        public override void DidPerformAction(GameAction action)
        {
            var set = action as SetDieMustSpendOnSkillAction;
            var dieView = GameViewController.FindDie(set.DieBeingSet);
            if (dieView != null)
            {
                dieView.GetComponent<GameDie>().UpdateMaterial();
            }
            FinishProcessingGameAction(action);
        }
    }
}
