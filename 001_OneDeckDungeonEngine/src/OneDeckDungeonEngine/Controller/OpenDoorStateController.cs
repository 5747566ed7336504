/*
 * Opens the door chosen in ChooseDungeonOption and offers the choice to enter the room or flee.
 * The door is kept as a keyed property on the state rather than in a field. RunState reads it back
 * and, if none is set, logs a warning and offers nothing. GetNextStateController returns null, so
 * the next step is not fixed by this controller.
 */
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class OpenDoorStateController : StateController
	{
		#region Constants

		private const string DoorBeingOpenedKey = "DoorBeingOpenedKey";

		#endregion

		#region Constructors

		public OpenDoorStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion
        #region Implemented Abstract Methods

        public override void RunState(bool fromSavedGame)
		{
			if (DoorBeingOpened != null)
			{
				// A resumed save skips opening, so the door is not opened a second time; only the
				// enter-or-flee choice is offered again.
				if (!fromSavedGame)
				{
					OpenDoor(DoorBeingOpened);
				}

				ActivateEnterRoomOrFlee(DoorBeingOpened);
			}
			else
			{
				Log.Warning("OpenDoorStateCotroller: DoorToOpen was null, so no door could be opened.");
			}
		}

		public override StateController GetNextStateController()
		{
			return null;
		}

		public override string ToFriendlyString()
		{
			return "Open a closed door to see what danger awaits!";
		}

		#endregion

		#region Properties

		/// <summary>
		/// Get and set go through the same key, so the door chosen before entering this state is
		/// the one RunState uses.
		/// </summary>
		public EncounterCardController DoorBeingOpened
		{
			get { return GetPropertyEncounterCardController(DoorBeingOpenedKey); }
			set { SetPropertyCard(DoorBeingOpenedKey, value); }
		}

		#endregion
	}
}
