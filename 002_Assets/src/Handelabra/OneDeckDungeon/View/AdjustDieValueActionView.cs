/*
 * Shows a die's new face after an adjust-die action, and bounces the encounter card's title when
 * the action came from a dungeon floor. Processing finishes whether or not the die view was found.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{

    public class AdjustDieValueActionView : GameActionView
    {
        public EncounterPanel EncounterPanel;

        public override void DidPerformAction(GameAction action)
        {
            var trueAction = action as AdjustDieValueAction;
            // The dice box is found first because the die's view is searched for within that box.
            var diceBox = GameViewController.FindDiceBox(trueAction.DieBeingAdjusted);
            var diceView = diceBox.FindDie(trueAction.DieBeingAdjusted);

            if (diceView != null)
            {
                diceBox.ShowFace(diceView, trueAction.DieBeingAdjusted.CurrentValue.Value, true);
            }

            // Check if the die is being adjusted on an actual encounter card; if so, bounce it.
            if(action.SourceDungeonFloorController != null)
            {
                BounceView(EncounterPanel.DungeonCardView.TitleHeading.gameObject);
            }

            FinishProcessingGameAction(action);
        }
    }

}
