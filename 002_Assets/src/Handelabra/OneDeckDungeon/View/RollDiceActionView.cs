/*
 * Finishes processing each roll-dice action right away, with no animation of its own.
 */
using DiceMaster;
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class RollDiceActionView : GameActionView
    {
        public override void DidPerformAction(GameAction action)
        {
            FinishProcessingGameAction(action);
        }
    }
}
