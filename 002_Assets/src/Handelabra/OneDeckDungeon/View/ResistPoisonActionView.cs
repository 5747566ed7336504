/*
 * Animates a resist-poison roll. The poison die's view slides within its dice box to the panel's
 * die location, and after DiceMoveDuration the success or failure label bounces, depending on the
 * action's result.
 */
using DiceMaster;
using Handelabra.OneDeckDungeon.Engine.Controller;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class ResistPoisonActionView : GameActionView
    {
        public ResistPoisonPanel ResistPoisonPanel;

        public override void DidPerformAction(GameAction action)
        {
            var resist = action as ResistPoisonAction;
            StartCoroutine(AnimateThenFinishProcessing(AnimateAction(resist), resist));
        }

        private IEnumerator AnimateAction(ResistPoisonAction resist)
        {
            Dice dieView = GameViewController.FindDie(resist.GameController.PoisonDie);
            DiceBox box = dieView.GetComponent<GameDie>().DiceBox;
            Vector3 target = box.GetDieLocalPosition(ResistPoisonPanel.DieLocation);
            box.MoveDie(dieView, target, GameConstants.DiceMoveDuration, false);
            yield return new WaitForSeconds(GameConstants.DiceMoveDuration);

            // Only a result equal to true picks the success label; any other value picks the
            // failure label.
            TextMeshProUGUI view = resist.DidSuccessfullyResistPoison == true ? ResistPoisonPanel.SuccessLabel : ResistPoisonPanel.FailureLabel;
            BounceView(view.gameObject);
            yield return new WaitForSeconds(GameConstants.ControlBounceDuration);
        }
    }
}
