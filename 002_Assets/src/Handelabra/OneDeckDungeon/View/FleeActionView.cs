/*
 * Plays a flee effect chosen by hero count and finishes the action at once without waiting; with a
 * count other than one or two no effect plays.
 */
using Handelabra.OneDeckDungeon.Engine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
	public class FleeActionView : GameActionView
	{
		public override void DidPerformAction(GameAction action)
		{
			if (action.GameController.NumberOfHeroes == 1)
			{
				EffectsHelper.PlayEffect("Flee1P", allowSimultaneous: false);
			}
			else if (action.GameController.NumberOfHeroes == 2)
			{
				EffectsHelper.PlayEffect("Flee2P", allowSimultaneous: false);
			}

			FinishProcessingGameAction(action);
		}
	}
}
