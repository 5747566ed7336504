/*
 * Base for all journal records. At construction it captures the game's turn index, its possibly
 * null round index and the dungeon's current floor, so neither the game nor its DungeonCard may be
 * null.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public abstract class JournalEntry
    {
        public int TurnIndex { get; private set; }
        public int? RoundIndex { get; private set; }
        public int FloorNumber { get; private set; }
        public State State { get; private set; }

        public JournalEntry(Game game)
        {
            TurnIndex = game.CurrentTurnIndex;
            RoundIndex = game.CurrentRoundIndex;
            FloorNumber = game.DungeonCard.CurrentFloorNumber;
        }
    }
}
