/*
 * Starts the descent animation when the dungeon boss is revealed. DidPerformAction first passes
 * the action to ODDSocialHelper. AnimateAction then disables all potion views and stores the
 * restore data on the DescendActionView of the same object. It plays the descend effect and starts
 * tweens that move and scale the stairs card onto the boss panel while the encounter, exploration
 * and loot panels fade out.
 */
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine.Controller;
using System.Collections;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class RevealDungeonBossActionView : GameActionView
    {
        public BossFightPanel BossFightPanel;
        public HourglassView HourglassView;
        public ExplorationPanel ExplorationPanel;
        public EncounterPanel EncounterPanel;
        public LootPanel LootPanel;
        public float DescendAnimationScale;
        public PotionPanel PotionPanel;

        public override void DidPerformAction(GameAction action)
        {
            var reveal = action as RevealDungeonBossAction;

            ODDSocialHelper.CheckRevealDungeonBossAction(reveal);

            StartCoroutine(AnimateThenFinishProcessing(AnimateAction(reveal), action));
        }

        private IEnumerator AnimateAction(RevealDungeonBossAction action)
        {
            GetComponent<DescendActionView>().PotionsToRestore = PotionPanel.TemporarilyDisableAllPotionViews();
            EffectsHelper.PlayEffect("Descend", true);
            
            var duration = GameConstants.DescendAnimationDuration;
            HourglassView.StairsCardView.Canvas.overrideSorting = true;
            HourglassView.StairsCardView.transform.DOMove(BossFightPanel.transform.position, duration);
            HourglassView.StairsCardView.transform.DOScale(DescendAnimationScale, duration);
            EncounterPanel.GetComponent<CanvasGroup>().DOFade(0f, duration);
            ExplorationPanel.GetComponent<CanvasGroup>().DOFade(0f, duration);
            LootPanel.GetComponent<CanvasGroup>().DOFade(0f, duration);

            // Yields a single frame without waiting for the tweens, which keep running after the
            // coroutine ends.
            yield return null;
        }
    }
}
