/*
 * Reports a suffered-consequences action to ODDSocialHelper, then finishes processing it at once
 * with no animation.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class SufferConsequencesActionView : GameActionView
    {
        public override void DidPerformAction(GameAction action)
        {
            var sufferAction = action as SufferConsequencesAction;

            ODDSocialHelper.CheckSufferConsequencesAction(sufferAction);

            FinishProcessingGameAction(action);
        }
    }
}
