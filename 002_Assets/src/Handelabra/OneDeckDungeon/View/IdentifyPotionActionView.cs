/*
 * Moves an identified potion from the loot card into the potion panel. The loot card's first skill
 * view is flown onto a newly added potion view that starts hidden; that view is then shown while
 * the flying copy is destroyed.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class IdentifyPotionActionView : GameActionView
    {
        public LootPanel LootPanel;

        public PotionPanel PotionPanel;

        public override void DidPerformAction(GameAction action)
        {
            var identify = action as IdentifyPotionAction;
            StartCoroutine(AnimateThenFinishProcessing(AnimateAction(identify), identify));
        }

        IEnumerator AnimateAction(IdentifyPotionAction action)
        {
            EffectsHelper.PlayEffect("Loot");

            float moveDuration = GameConstants.LootMoveDuration;

            var skillView = LootPanel.CardView.SkillViews.First();
            // Given its own sorting so it can render over other panels during the move.
            skillView.Canvas.overrideSorting = true;

            var newSkillView = PotionPanel.AddPotionView(action.PotionBeingIdentified);
            newSkillView.CanvasGroup.alpha = 0;

            // One frame passes before the new view's position is read as the move target.
            yield return null;
            skillView.transform.DOMove(newSkillView.transform.position, moveDuration);

            yield return new WaitForSeconds(moveDuration);

            newSkillView.CanvasGroup.alpha = 1;
            Destroy(skillView.gameObject);
        }
    }
}
