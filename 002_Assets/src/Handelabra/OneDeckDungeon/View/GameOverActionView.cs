/*
 * Ends a game on screen by recording the result for analytics, achievements and statistics,
 * clearing the dice, and either dropping or updating the saved continue depending on whether a
 * campaign is running. The animation coroutine then fades audio and dims the screen before handing
 * the game-over action and campaign to a new end-game data container and pushing the end-game
 * menu.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class GameOverActionView : GameActionView
    {
        public DimmingPanel DimmingPanel;

        public Canvas ButtonPanelCanvas;

        public override void DidPerformAction(GameAction action)
        {
            var info = action as GameOverAction;

            ODDAnalyticsHelper.LogGameOver(info.GameController.Game, info.EndingResult);

            ODDSocialHelper.CheckGameOverAction(info);

            foreach (var dice in GameViewController.ActiveDiceBoxes.Values)
            {
                dice.CleanupAllDice();
            }

            GameSerializer.SaveForFutureStatistics(action.GameController.Game);

            // Without a campaign the continue save is removed; a campaign game instead saves the
            // campaign for continuing.
            if (GameViewController.Campaign == null)
            {
                GameSerializer.RemoveContinue(false, true);
            }
            else
            {
                GameSerializer.SaveForContinue(GameViewController.Campaign);
            }

            StartCoroutine(AnimateAction(info));
        }

        IEnumerator AnimateAction(GameOverAction action)
        {
            // With hints on, processing is finished first and the fade is held back until the
            // tutorial panel reports that the game can proceed.
            if (GameViewController.AreHintsEnabled)
            {
                FinishProcessingGameAction(action);
                // wait for the last dice roll event to play out before finishing the game
                yield return null;
                // wait for the player to read the message before finishing the game
                while (!GameViewController.TutorialManager.TutorialPanel.CanGameProceed())
                    yield return null;
            }

            // fade out audio

            AudioHelper.FadeOutMusicAndEffects();

            yield return new WaitForSeconds(0.5f);

            ButtonPanelCanvas.overrideSorting = false;

            DimmingPanel.Show(false);
            // The panel starts fully transparent and fades to opaque; the wait below uses the same
            // duration, so the screen is dark before the menu changes.
            DimmingPanel.Image.color = Color.clear;
            DimmingPanel.Image.DOFade(1f, GameConstants.FadeDuration);

            // wait for fade
            yield return new WaitForSeconds(GameConstants.FadeDuration);


            EndGameDataContainer container = EndGameDataContainer.CreateInstance(true);
            container.GameOverAction = action;
            container.Campaign = GameViewController.Campaign;

            Resources.UnloadUnusedAssets();
            GC.Collect();

            MenuController.PushViewController("EndGame");
        }
    }
}
