/*
 * Animates only shuffles whose source is a descend action; other shuffles finish processing
 * immediately. For a descend, it disables the potion views and stores the restore data on the
 * DescendActionView. It then plays the descend effect and moves and scales the stairs card onto
 * the exploration panel's door grid.
 */
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine.Controller;
using System.Collections;

namespace Handelabra.OneDeckDungeon.View
{
    public class ShuffleCardsActionView : GameActionView
    {
        public HourglassView HourglassView;
        public ExplorationPanel ExplorationPanel;
        public float DescendAnimationScale;
        public PotionPanel PotionPanel;

        public override void DidPerformAction(GameAction action)
        {            
            if (action.Source is DescendAction)
            {
                StartCoroutine(AnimateThenFinishProcessing(AnimateDescend(action), action));
            }
            else
            {
                FinishProcessingGameAction(action);
            }
        }

        private IEnumerator AnimateDescend(GameAction action)
        {
            GetComponent<DescendActionView>().PotionsToRestore = PotionPanel.TemporarilyDisableAllPotionViews();
            EffectsHelper.PlayEffect("Descend", true);
            
            var duration = GameConstants.DescendAnimationDuration;
            HourglassView.StairsCardView.Canvas.overrideSorting = true;
            var target = ExplorationPanel.DoorGridBackground.transform.position;
            HourglassView.StairsCardView.transform.DOMove(target, duration);
            HourglassView.StairsCardView.transform.DOScale(DescendAnimationScale, duration);
            // Returns after one frame; the move and scale tweens continue on their own.
            yield return null;
        }
    }
}
