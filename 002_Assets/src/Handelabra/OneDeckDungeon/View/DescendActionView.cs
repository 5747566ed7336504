/*
 * Animates the descent to a new floor after the engine has processed a descend action, and reports
 * the action finished only once the animation ends. For a boss challenge it waits for the boss
 * reveal to finish scaling the stairs card, then flips that card into the boss card. It then plays
 * the challenge effect and boss music, eases the boss panel into place, and resets the hourglass
 * and the other panels. For a regular floor it waits for the shuffle to finish, then fades out the
 * stairs card and resets the hourglass. In both cases any PotionsToRestore are re-enabled at the
 * end.
 */
using System;
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
	public class DescendActionView : GameActionView
	{
		public HourglassView HourglassView;
		public ExplorationPanel ExplorationPanel;
		public BossFightPanel BossFightPanel;
		public EncounterPanel EncounterPanel;
		public LootPanel LootPanel;
		public PotionPanel PotionPanel;
		/// <summary>
		/// Not serialized, so it only holds what code assigns at runtime; the views in it are
		/// re-enabled at the end of the descent and then it is cleared so they are restored once.
		/// </summary>
		[NonSerialized]
		public IEnumerable<SkillView> PotionsToRestore;

		public override void WillPerformAction(GameAction action)
		{
			ODDSocialHelper.CheckWillPerformDescendAction(action as DescendAction);
		}

		public override void DidPerformAction(GameAction action)
		{
			// AnimateThenFinishProcessing runs the whole descent coroutine first and only then
			// calls FinishProcessingGameAction.
			StartCoroutine(AnimateThenFinishProcessing(AnimateDescend(action as DescendAction), action));
		}

		private IEnumerator AnimateDescend(DescendAction action)
		{
			if (action.GameController.IsCurrentChallengeBoss())
			{
				Debug.Log("AnimateDescend for the boss!");
				RevealDungeonBossActionView revealBoss = GetComponent<RevealDungeonBossActionView>();
				
				// Waits while the stairs card's x scale is more than 0.00001 below the reveal's
				// target scale, e.g. target 1.5 and current 1.4 keeps waiting; reaching or passing
				// the target ends the loop.
				while (revealBoss.DescendAnimationScale - HourglassView.StairsCardView.transform.localScale.x > 0.00001f)
				{
					// Need to wait until the reveal has completed
					yield return null;
				}

				Vector3 switchingRotation = new Vector3(0f, -90f, 0f);
				Ease inEase = Ease.Linear;
				float totalDuration = GameConstants.CardFlipDuration;
				float halfDuration = totalDuration / 2f;
				float inScaleFactor = 0.9f;

				// The first half of the flip turns the stairs card edge-on (-90 on y) while it
				// shrinks to 90% of the descend scale.
				HourglassView.StairsCardView.transform.DOBlendableRotateBy(switchingRotation, halfDuration).SetEase(inEase);
				HourglassView.StairsCardView.transform.DOScale(inScaleFactor * revealBoss.DescendAnimationScale, halfDuration).SetEase(inEase);
				yield return new WaitForSeconds(halfDuration);

				// Hide the staircase dungeon card
				HourglassView.gameObject.SetActive(false);

				// Show the boss card
				BossFightPanel.Configure(action.GameController.DungeonCardController);
				// The boss image's layout position is saved before the image is moved onto the
				// stairs card, so it can tween back there later.
				Vector3 originalBossPosition = BossFightPanel.SidePanelBGImage.transform.localPosition;

				BossFightPanel.SidePanelBGImage.color = Color.clear;
				BossFightPanel.DungeonCardView.CardImage.color = Color.clear;
				yield return null;
				
				BossFightPanel.SidePanelBGImage.transform.position = HourglassView.StairsCardView.transform.position;
				BossFightPanel.SidePanelBGImage.transform.localScale = HourglassView.StairsCardView.transform.localScale;

				BossFightPanel.SidePanelBGImage.color = Color.white;
				BossFightPanel.DungeonCardView.CardImage.color = Color.white;
				// The boss image starts edge-on, matching the stairs card, and turns to face front
				// during the second half of the flip.
				BossFightPanel.SidePanelBGImage.transform.rotation = Quaternion.Euler(switchingRotation);
				BossFightPanel.SidePanelBGImage.transform.DORotate(Vector3.zero, halfDuration).SetEase(inEase);

				float quarterDuration = halfDuration / 2f;
				// With a 1 s flip, half is 0.5 s and quarter 0.25 s, so the effect plays midway
				// through the second half and the move starts 0.75 s after the swap.
				yield return new WaitForSeconds(quarterDuration);

				string challengeIdentifier = action.GameController.CurrentChallengeController.Identifier;
				EffectsHelper.PlayEffect("Challenge-" + challengeIdentifier, true, 1f, 0f, 1f);
				
				yield return new WaitForSeconds(halfDuration);


				// Play the Boss Battle music.
				if (action.GameController.DungeonCardController.ExpansionIdentifier == "ForestOfShadows")
				{
					// Only the ForestOfShadows expansion has its own boss track; every other
					// expansion uses the generic one.
					MusicHelper.EnsureMusicIsPlaying("BossBattle-ForestOfShadows");
				}
				else
				{
					MusicHelper.EnsureMusicIsPlaying("BossBattle");
				}
				

				float moveDuration = GameConstants.DescendAnimationDuration;
				// The boss image returns to its saved position at full scale while the panel fades
				// in from transparent over the same duration.
				BossFightPanel.SidePanelBGImage.transform.DOLocalMove(originalBossPosition, moveDuration);
				BossFightPanel.SidePanelBGImage.transform.DOScale(1f, moveDuration);
				BossFightPanel.gameObject.SetActive(true);
				CanvasGroup cg = BossFightPanel.GetComponent<CanvasGroup>();
				cg.alpha = 0f;
				cg.DOFade(1f, moveDuration);
				
				yield return new WaitForSeconds(moveDuration);


				// Reset the hourglass
				HourglassView.Configure(action.GameController);
				HourglassView.ResetStairs();

				// Reset the Exploration panel
				ExplorationPanel.ConfigureWithGame(action.GameController);

				// Hide other panels
				EncounterPanel.gameObject.SetActive(false);
				// Alpha is reset after hiding so the panel is fully opaque the next time it is
				// shown.
				EncounterPanel.GetComponent<CanvasGroup>().alpha = 1f;

				ExplorationPanel.gameObject.SetActive(false);
				ExplorationPanel.GetComponent<CanvasGroup>().alpha = 1f;

				LootPanel.gameObject.SetActive(false);
				LootPanel.GetComponent<CanvasGroup>().alpha = 1f;
			}
			else
			{
				Debug.Log("AnimateDescend for a regular floor");
				ShuffleCardsActionView shuffle = GetComponent<ShuffleCardsActionView>();

				while (shuffle.DescendAnimationScale - HourglassView.StairsCardView.transform.localScale.x > 0.00001f)
				{
					// Need to wait until shuffle has completed
					yield return null;
				}

				ExplorationPanel.ConfigureWithGame(action.GameController);
				// The hourglass is reconfigured only after the stairs card has fully faded out.
				HourglassView.StairsCardView.CanvasGroup.DOFade(0f, GameConstants.FadeDuration);
				yield return new WaitForSeconds(GameConstants.FadeDuration);
				HourglassView.Configure(action.GameController);
				HourglassView.ResetStairs();
			}

			// Restore the potions
			if (PotionsToRestore != null)
			{
				this.PotionPanel.RestorePotionViewsEnabled(PotionsToRestore);
				PotionsToRestore = null;
			}
		}
	}
}
