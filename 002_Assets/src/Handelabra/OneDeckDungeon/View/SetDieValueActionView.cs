/*
 * Shows the new face on the die whose value was set. It finds the die's dice box, then the die
 * view inside it, and finishes processing whether or not they are found.
 */
using DiceMaster;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class SetDieValueActionView : GameActionView
    {
        public override void DidPerformAction(GameAction action)
        {
            var set = action as SetDieValueAction;
            var diceBox = GameViewController.FindDiceBox(set.DieSettingValue);
            if (diceBox != null)
            {
                var dieView = diceBox.FindDie(set.DieSettingValue);
                if (dieView != null)
                {
                    // A null value leaves the current face showing. Only a missing dice box is
                    // logged; a missing view or value passes silently.
                    if (set.ValueBeingSet.HasValue)
                    {
                        diceBox.ShowFace(dieView, set.ValueBeingSet.Value);
                    }
                }
            }
            else
            {
                Debug.LogWarningFormat($"SetDieValueActionView could not find dice box for die: {set.DieSettingValue}");
            }
            FinishProcessingGameAction(action);
        }
    }
}
