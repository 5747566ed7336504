using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
	/// <summary>
	/// Base for views that animate a game action. An override of DidPerformAction must still call
	/// FinishProcessingGameAction exactly once, as the default does at once.
	/// </summary>
	public class GameActionView : MonoBehaviour
	{
		[System.NonSerialized]
		public GameViewController GameViewController;

		/// <summary>
		/// This is called as part of processing a game action. It gives the action view a chance to do some animation BEFORE the game action is processed. For instance, a potion view might
		/// shake horizontally to show that its potion is being used.
		/// </summary>
		public virtual void WillPerformAction(GameAction action)
		{
			//Should be overridden, and by default do nothing.
		}

		/// <summary>
		/// This is called after the game action is processed. This is where the bulk of the animation should usually happen.
		/// </summary>
		/// <param name="action">The game action that was just processed.</param>
		public virtual void DidPerformAction(GameAction action)
		{
			//Should be overridden, and by default immediately calls FinishProcessingGameAction.
			FinishProcessingGameAction(action);
		}
		
		protected void FinishProcessingGameAction(GameAction action)
		{
			GameViewController.FinishProcessingGameAction(action);
		}

		/// <summary>
		/// Runs routine as a nested coroutine to its end, and only then finishes the action.
		/// </summary>
		protected IEnumerator AnimateThenFinishProcessing(IEnumerator routine, GameAction action)
		{
			yield return StartCoroutine(routine);
			FinishProcessingGameAction(action);
		}

		/// <summary>
		/// A view that already has a Canvas is not bounced, so a view in mid-bounce is not bounced
		/// again and a Canvas it owns is never removed here.
		/// </summary>
		protected void BounceView(GameObject view)
		{
			Canvas canvas = view.GetComponent<Canvas>();
			
			if (canvas == null)
			{
				canvas = view.AddComponent<Canvas>();
				canvas.overrideSorting = true;
				// The temporary Canvas draws the view at sorting order 100 for the length of the
				// bounce.
				canvas.sortingOrder = 100;

				// Two yoyo loops scale to 1.2 and back, taking 2 × ControlBounceDuration (0.6 s at
				// factor 1), then remove the temporary Canvas.
				view.transform.DOScale(1.2f, GameConstants.ControlBounceDuration).SetLoops(2, LoopType.Yoyo).OnComplete(delegate
				{
					Destroy(canvas);
				});
			}
		}
		
	}
}
