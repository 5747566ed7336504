using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
	/// <summary>
	/// Moves a skill view from the loot card onto the hero that gains it, then hands the action
	/// back to the controller.
	/// </summary>
	public class GainSkillActionView : GameActionView
	{
		public LootPanel LootPanel;
		public HeroesPanel HeroesPanel;

		public override void DidPerformAction(GameAction action)
		{
			GainSkillAction gainAction = action as GainSkillAction;
			ODDSocialHelper.CheckGainSkillAction(gainAction);
			// FinishProcessingGameAction runs only once the animation coroutine has ended, so
			// processing waits for the skill to land.
			StartCoroutine(AnimateThenFinishProcessing(AnimateAction(gainAction), gainAction));
		}

		private IEnumerator AnimateAction(GainSkillAction action)
		{
			Debug.Log("GainSkillActionView.AnimateAction start: " + action);

			// Play the loot sound
			EffectsHelper.PlayEffect("Loot", allowSimultaneous: false);

			float moveDuration = GameConstants.LootMoveDuration;

			// Every failure branch below only logs; the coroutine still ends and the action is
			// still finished.
			if (action.HeroCardGainingItem != null)
			{
				HeroPanel heroView = HeroesPanel.FindHeroPanel(action.HeroCardGainingItem);

				if (heroView != null)
				{
					Debug.Log("Found hero view for hero: " + action.HeroCardGainingItem, heroView);

					// Get the first remaining loot skill
					SkillView skillView = null;
					// Whichever skill view is first on the loot card is the one moved; it is not
					// matched against SkillBeingGained.
					if ((LootPanel != null) && (LootPanel.CardView != null) && (LootPanel.CardView.SkillViews != null) && (LootPanel.CardView.SkillViews.Count() > 0))
					{
						skillView = LootPanel.CardView.SkillViews.First();
					}
					if (skillView != null)
					{
						Debug.Log("Found skill view for skill: " + action.SkillBeingGained, skillView);

						// We found it, so now create a clone for the hero 
						SkillView newSkillView = heroView.AddSkillView(action.SkillBeingGained);

						if (newSkillView != null)
						{
							Debug.Log("Created new skill view for skill: " + action.SkillBeingGained, newSkillView);

							// Hide the original clone
							newSkillView.CanvasGroup.alpha = 0f;
							// With overrideSorting the moving view sorts by its own canvas order
							// instead of its parent's while it travels.
							skillView.Canvas.overrideSorting = true;

							// Wait a frame to ensure rebuild has occurred
							yield return null;

							// Move it to the target
							skillView.transform.DOMove(newSkillView.transform.position, moveDuration);
							// Waits exactly the tween's length, which scales with the
							// animation-speed setting (0.5 s at factor 1), so the clone appears
							// only when the original arrives.
							yield return new WaitForSeconds(moveDuration);

							// Update the background so it's sized in case a new tier was gained
							heroView.UpdateSkillBackgroundSize();

							// And show the cloned view
							newSkillView.CanvasGroup.alpha = 1f;

							// Only the clone on the hero panel remains; the moved original is
							// removed.
							Destroy(skillView.gameObject);
						}
						else
						{
							Debug.LogError("AddSkillView returned null: " + action.SkillBeingGained);
						}
					}
					else
					{
						Debug.LogError("Could not find skill view: " + action.SkillBeingGained);
					}
				}
				else
				{
					Debug.LogError("Could not find hero view for hero: " + action.HeroCardGainingItem);
				}

			}
			else
			{
				Debug.LogError("HeroCardGainingItem is null!");
			}

			Debug.Log("GainSkillActionView.AnimateAction finish");
		}
	}
}
