/*
 * Animates gaining experience. When loot is claimed as experience, the loot card's pips fly to the
 * level panel's pips and fade; the level panel is then refreshed, the loot panel hidden, and the
 * pips reset. When an item or skill is converted, only a sound may play. The action finishes after
 * the animation.
 */
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using System.Collections;
using UnityEngine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
	public class GainExperiencePointsActionView : GameActionView
	{
		public LootPanel LootPanel;
		public LevelPanel LevelPanel;
		
		public override void DidPerformAction(GameAction action)
		{
			GainExperiencePointsAction gainAction = action as GainExperiencePointsAction;
			ODDSocialHelper.CheckGainExperiencePointsAction(gainAction);
			StartCoroutine(AnimateThenFinishProcessing(AnimateAction(gainAction), gainAction));
		}

		private IEnumerator AnimateAction(GainExperiencePointsAction action)
		{
			float moveDuration = GameConstants.LootMoveDuration;
			
			switch (action.GainExperiencePointsReason)
			{
				case GainExperiencePointsReason.ClaimingLootAsExperience:
				{
					// Play the loot sound
					EffectsHelper.PlayEffect("Loot", allowSimultaneous: false);

					for (int i = 0; i < action.ExperiencePoints; i++)
					{
						// Pips 0 through ExperiencePoints-1 are used, so the loot card needs at
						// least that many indicators.
						GameObject obj = LootPanel.CardView.ExperienceIndicators[i];

						// Temporarily move them in front of the others
						{
							// A sorting canvas at order 1000 draws the pip above other UI while it
							// flies; the second loop removes it.
							Canvas canvas = obj.AddComponent<Canvas>();
							canvas.overrideSorting = true;
							canvas.sortingOrder = 1000;
						}

						// First find out which XP pips will be lit.
						int indexXP = action.GameController.CurrentExperiencePoints + i;

						// This happens normally if we are at level 5!
						if (indexXP >= LevelPanel.ExperienceIndicators.Length)
						{
							// Clamping sends overflow pips to the last slot, e.g. 5 slots, current
							// 4, gaining 2: the second pip's index 5 becomes 4.
							indexXP = LevelPanel.ExperienceIndicators.Length - 1;
						}

						Image indicator = LevelPanel.ExperienceIndicators[indexXP];
						
						obj.transform.DOMove(indicator.transform.position, moveDuration);
						obj.transform.DOScale(0.7f, moveDuration);
						// The fade starts halfway, so the pip stays visible for the first half and
						// is gone on arrival.
						obj.GetComponent<Image>().DOFade(0f, moveDuration/2f).SetDelay(moveDuration/2f);
					}

					yield return new WaitForSeconds(moveDuration);
					// The level panel is refreshed only after the move, so the lit pips appear as
					// the flying ones arrive.
					LevelPanel.Configure(action.GameController.CurrentLevelController);
					LootPanel.gameObject.SetActive(false);

					for (int i = 0; i < action.ExperiencePoints; i++)
					{
						GameObject obj = LootPanel.CardView.ExperienceIndicators[i];

						// Delete the little Canvas component we added.
						UnityEngine.Object.Destroy(obj.GetComponent<Canvas>());

						// Restores scale and colour so the pips look normal the next time the loot
						// panel is shown.
						obj.transform.localScale = Vector3.one;
						obj.GetComponent<Image>().color = Color.white;
					}
					break;
				}

				case GainExperiencePointsReason.ConvertingItemToExperience:
				case GainExperiencePointsReason.ConvertingSkillToExperience:
				{
					IEnumerable<BaseController> foundSources = action.GetSourcesRecursive();

					// The sound plays only if some source in the action's chain is an
					// EffectController; otherwise conversion is silent.
					if (foundSources.Any(s => s is EffectController))
					{
						// Play sound effect only while card is selected from dice effect and potion
						EffectsHelper.PlayEffect("Loot", allowSimultaneous: false);
					}
					break;
				}
			}
		}
	}
}
