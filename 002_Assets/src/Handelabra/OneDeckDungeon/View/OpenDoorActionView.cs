/*
 * Plays the door-opening animation for an open-door action. It disables all potion views and waits
 * for ExplorationPanel.AnimateOpenDoorAction to finish. It then restores the views from the value
 * the disable call returned, so the disable must come before the restore.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using System.Collections;

namespace Handelabra.OneDeckDungeon.View
{
    public class OpenDoorActionView : GameActionView
    {
        public ExplorationPanel ExplorationPanel;
        public EncounterPanel EncounterPanel;
        public PotionPanel PotionPanel;

        public override void DidPerformAction(GameAction action)
        {
            StartCoroutine(AnimateThenFinishProcessing(AnimateAction(action as OpenDoorAction), action));
        }

        private IEnumerator AnimateAction(OpenDoorAction action)
        {
            var skipPotions = PotionPanel.TemporarilyDisableAllPotionViews();
            yield return StartCoroutine(ExplorationPanel.AnimateOpenDoorAction(action));            
            PotionPanel.RestorePotionViewsEnabled(skipPotions);
        }
    }
}
