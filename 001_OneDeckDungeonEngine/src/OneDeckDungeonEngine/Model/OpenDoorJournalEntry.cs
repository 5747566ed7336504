/*
 * Records one door card being opened, stamped with the game's turn, round and floor.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class OpenDoorJournalEntry : JournalEntry
    {
        public EncounterCard DoorOpened { get; private set; }

        public OpenDoorJournalEntry(Game game, EncounterCard doorOpened):base(game)
        {
            DoorOpened = doorOpened;
        }
    }
}
