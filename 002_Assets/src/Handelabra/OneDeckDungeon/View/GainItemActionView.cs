/*
 * Flies each gained item's indicator from the loot card to that item's slot on the receiving hero,
 * shrinking it during the second half. After the move time it reconfigures that hero's panel.
 */
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
	public class GainItemActionView : GameActionView
	{
		public LootPanel LootPanel;
		public HeroesPanel HeroesPanel;
		
		public override void DidPerformAction(GameAction action)
		{
			GainItemAction gainAction = action as GainItemAction;
			StartCoroutine(AnimateThenFinishProcessing(AnimateAction(gainAction), gainAction));
		}

		private IEnumerator AnimateAction(GainItemAction action)
		{
			// Play the loot sound
			EffectsHelper.PlayEffect("Loot", allowSimultaneous: false);

			float moveDuration = GameConstants.LootMoveDuration;
			foreach (Item item in action.ItemsBeingGained)
			{
				ItemView itemView = HeroesPanel.FindItemView(action.HeroCardGainingItem, item);
				// The item's enum value indexes ItemIndicators, so the indicator order must match
				// the enum order.
				GameObject obj = LootPanel.CardView.ItemIndicators[(int)item];

				Vector3 targetPosition = itemView.transform.position;
				obj.transform.DOMove(targetPosition, moveDuration);
				obj.transform.DOScale(0.01f, moveDuration/2f).SetDelay(moveDuration/2f);
			}
			yield return new WaitForSeconds(moveDuration);

			// The hero panel is refreshed only after every indicator has arrived, so the new items
			// appear as the indicators vanish.
			HeroPanel cardView = HeroesPanel.FindHeroPanel(action.HeroCardGainingItem);
			cardView.Configure(action.HeroCardGainingItem, true);
		}
	}
}
