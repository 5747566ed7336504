/*
 * The turn step where the heroes pick their next move. RunState can offer exploring and opening or
 * entering doors at once, each only if its check passes. When a door is picked, the explore and
 * skill activations are withdrawn. An open door is entered directly. A closed one is handed to the
 * OpenDoor state controller through its DoorBeingOpened property, and that state is scheduled.
 * Otherwise play moves on to EndOfTurn.
 */
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class ChooseDungeonOptionStateController : StateController
	{
        #region Constructors

        public ChooseDungeonOptionStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion

        #region Properties

        public override bool IsBossState => false;

        #endregion
        #region Implemented Abstract Methods

        public override void RunState(bool fromSavedGame)
		{
			if (CanExplore())
			{
				ActivateExplore();
			}

			if (CanOpenOrEnterDoor())
			{
				ActivateOpenOrEnterDoors(OpenOrEnterDoorResponse);
			}
		}

		private void OpenOrEnterDoorResponse(SelectCardActivation activation)
		{
			if (activation.SelectedCard != null)
			{
				var door = activation.SelectedCard.ToEncounter();

				// Picking a door ends the other choices, so the remaining explore and skill offers
				// are removed before moving on.
				Deactivate(a => a is ExploreActivation);
				Deactivate(a => a is SkillActivation);

				if (door.IsDoorOpen)
				{
					EnterRoom(door);
				}
				else
				{
					((OpenDoorStateController)FindStateController(StateType.OpenDoor)).DoorBeingOpened = door;

					// DoorBeingOpened is set on the OpenDoor controller before the switch, because
					// that state's RunState reads the door from there.
					SetNextState(StateType.OpenDoor);
				}
			}
			else
			{
				Log.Warning("ChooseDungeonOptionStateController.OpenOrEnterDoorResponse() called but SelectCardActivation.SelectedCard was null!");
			}
		}

		public override StateController GetNextStateController()
		{
			return FindStateController(StateType.EndOfTurn);
		}

		public override string ToFriendlyString()
		{
			return "Heroes choose between Exploring, Opening a Door, Entering an Open Door, or Descending.";
		}

		#endregion
	}
}
