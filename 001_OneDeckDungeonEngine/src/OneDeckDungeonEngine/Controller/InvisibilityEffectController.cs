/*
 * Lets the party skip an encounter: it ends the current activations, spends 2 time and jumps
 * straight to claiming loot.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class InvisibilityEffectController : EffectController
	{
		public InvisibilityEffectController(GameController gameController, Effect effect)
			:base(gameController, effect, null)
		{
			StartWatchingActions();
		}

		/// <summary>
		/// There are two windows: the open-door state while the enter-or-flee choice is active, and
		/// the before-encounter state if the current encounter's door was not opened this turn.
		/// </summary>
		public override bool CanBeActivatedNow()
		{
			if (IsCurrentState(StateType.OpenDoor) && IsActivated<EnterRoomOrFleeActivation>())
			{
				return true;
			}

			if (IsCurrentState(StateType.BeforeEncounter) && !HasDoorBeenOpenedThisTurn(CurrentEncounterCardController))
			{
				return true;
			}

			return false;
		}

		public override void DoEffect()
		{
			// Pending activations are cleared before time is spent and the state changes, so none
			// of them survive the skip.
			DeactivateAll(true);

			this.SpendTime(2, SpendTimeReason.Effect, null);

			this.SetNextState(StateType.ClaimLoot);
		}
	}
}
