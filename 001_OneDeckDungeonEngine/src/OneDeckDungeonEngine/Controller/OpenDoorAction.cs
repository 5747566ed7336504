/*
 * Opens an encounter card's door, makes that card's challenge the game's current challenge, and
 * records the opening in the journal. If the card model can't be found it only logs an error. The
 * reveal type is always OpenedDoor, whatever the outcome.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class OpenDoorAction : GameAction
    {
        public EncounterCardController DoorBeingOpened
        {
            get;
            private set;
        }

        public override RevealInformationType? RevealInformationType
        {
            get
            {
                return Engine.RevealInformationType.OpenedDoor;
            }
        }

        public OpenDoorAction(GameController gameController, Game game,
            BaseController source, EncounterCardController doorBeingOpened)
            : base(gameController, game, source)
        {
            DoorBeingOpened = doorBeingOpened;
        }

        public override void DoAction()
        {
            EncounterCard encounterCard = FindEncounterCard(DoorBeingOpened);
            if (encounterCard != null)
            {
                // The door is opened before the challenge is set and the journal entry is written,
                // so the entry records a card whose door is already open.
                encounterCard.SetDoorOpen(true);
                Game.SetCurrentChallenge(FindChallenge(DoorBeingOpened.ChallengeController));
                Journal.RecordOpenDoorEntry(Game, encounterCard);
            }
            else
            {
                Log.Error("Could not open door because its Card was null!: " + DoorBeingOpened.Identifier);
            }
        }

        public override string ToFriendlyString()
        {
            return "The heroes bust open a door, revealing a " + DoorBeingOpened.Title + "!";
        }
    }
}
