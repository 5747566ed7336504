/*
 * Reflects a chosen peril option on the encounter card. It plays a click effect, removes an
 * unchosen option from the card's challenge view and updates the boxes for the chosen one, then
 * finishes processing immediately.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using System.Linq;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class SetPerilOptionActionView : GameActionView
    {
        public EncounterPanel EncounterPanel;

        public override void DidPerformAction(GameAction action)
        {
            var set = action as SetPerilOptionAction;

            EffectsHelper.PlayEffect("PointerDown", true);


            // Stop showing the other options
            var picked = set.PerilOptionBeingSet;
            // Only the first option other than the picked one is removed. If there is none, a
            // warning is logged and the boxes are still updated.
            var notPicked = set.PerilController.PerilOptionControllers.Where(p => p != picked).FirstOrDefault();
            if (notPicked != null)
            {
                EncounterPanel.CardView.ChallengeView.RemovePerilOption(notPicked);
            }
            else
            {
                Debug.LogWarning($"Could not find peril option that wasn't picked: {set}");
            }

            EncounterPanel.DungeonCardView.ChallengeView.UpdateBoxesWithPerilOption(picked);

            FinishProcessingGameAction(action);
        }
    }
}
