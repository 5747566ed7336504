/*
 * Animates a potion being used. Before the action, its button is disabled and unhighlighted.
 * Afterwards the view pulses, then its button and highlight are restored from whether it still has
 * an enabled activation.
 */
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine.Controller;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class UsePotionActionView : GameActionView
    {
        public PotionPanel PotionPanel;

        public override void WillPerformAction(GameAction action)
        {
            var potionAction = action as UsePotionAction;

            var view = PotionPanel.FindPotionView(potionAction.PotionBeingUsed);

            view.Button.interactable = false;
            view.SetHighlighted(false);

            EffectsHelper.PlayEffect("UsePotionBefore");
        }

        public override void DidPerformAction(GameAction action)
        {
            StartCoroutine(AnimateThenFinishProcessing(AnimateAction(action as UsePotionAction), action));
        }

        IEnumerator AnimateAction(UsePotionAction action)
        {
            var view = PotionPanel.FindPotionView(action.PotionBeingUsed);

            // The sorting override keeps the enlarged view drawn above its neighbours during the
            // pulse.
            view.Canvas.overrideSorting = true;

            var duration = GameConstants.ControlBounceDuration;
            // Two yoyo loops scale up to 1.2 and back, each taking duration, hence the wait of
            // duration × 2.
            view.transform.DOScale(1.2f, duration).SetLoops(2, LoopType.Yoyo);

            EffectsHelper.PlayEffect("UsePotionAfter");

            yield return new WaitForSeconds(duration * 2);

            view.Canvas.overrideSorting = false;

            view.Button.interactable = view.HasEnabledActivation;
            view.SetHighlighted(view.HasEnabledActivation);
        }
    }
}
