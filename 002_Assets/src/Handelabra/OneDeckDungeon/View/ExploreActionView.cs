using Handelabra.OneDeckDungeon.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
	public class ExploreActionView : GameActionView
	{
		public ExplorationPanel ExplorationPanel;
		public HourglassView HourglassView;
		public PotionPanel PotionPanel;

		public override void DidPerformAction(GameAction action)
		{
			ExploreAction exploreAction = action as ExploreAction;
			StartCoroutine(AnimateThenFinishProcessing(AnimateAction(exploreAction), action));
		}

		/// <summary>
		/// Potions are re-enabled only after the explore animation completes. If this coroutine is
		/// stopped early, they stay disabled.
		/// </summary>
		private IEnumerator AnimateAction(ExploreAction action)
		{
			// Disable the potions temporarily (so they don't flash when you draw the loot).
			IEnumerable<SkillView> potions = PotionPanel.TemporarilyDisableAllPotionViews();

			// Explore action
			yield return StartCoroutine(ExplorationPanel.AnimateExploreAction(action));
			
			// Restore the potions
			PotionPanel.RestorePotionViewsEnabled(potions);
		}
	}
}
