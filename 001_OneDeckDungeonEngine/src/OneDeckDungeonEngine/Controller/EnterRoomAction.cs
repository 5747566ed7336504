/*
 * Commits the heroes to an encounter card's room. It makes that card's challenge the game's
 * current challenge, queues the BeforeEncounter state, and records an enter-room journal entry.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class EnterRoomAction : GameAction
    {
        public EncounterCardController RoomBeingEntered
        {
            get;
            private set;
        }

        public EnterRoomAction(GameController gameController, Game game,
            BaseController source, EncounterCardController roomBeingEntered)
            : base(gameController, game, source)
        {
            RoomBeingEntered = roomBeingEntered;
        }

        public override void DoAction()
        {
            // The current challenge and the next state are set even when the encounter card model
            // can't be found. In that case only the journal entry is skipped, and a warning is
            // logged in its place.
            Game.SetCurrentChallenge(FindChallenge(RoomBeingEntered.ChallengeController));
            SetNextState(StateType.BeforeEncounter);
            EncounterCard encounterCard = FindEncounterCard(RoomBeingEntered);
            if (encounterCard != null)
            {
                Journal.RecordEnterRoomJournalEntry(Game, encounterCard);
            }
            else
            {
                Log.Warning("Could not record EnterRoomJournalEntry because the EncounterCard was null.");
            }
        }

        public override string ToFriendlyString()
        {
            return "Heroes decide to enter the room and face " + RoomBeingEntered.Title + ".";
        }
    }
}
