/*
 * Shows the encounter panel and runs its enter-room animation, reporting the action finished only
 * after that animation completes.
 */
using Handelabra.OneDeckDungeon.Engine;
using UnityEngine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
	public class EnterRoomActionView : GameActionView
	{
		public EncounterPanel EncounterPanel;

		public override void DidPerformAction(GameAction action)
		{
			EnterRoomAction enterRoomAction = action as EnterRoomAction;
			
			// Put up the encounter panel
			EncounterPanel.gameObject.SetActive(true);
			StartCoroutine(AnimateThenFinishProcessing(EncounterPanel.AnimateEnterRoomAction(enterRoomAction), action));
		}
	}
}
