/*
 * Records one die move with its origin and destination. The constructor takes the origin before
 * the destination, the reverse of the property order.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class MoveDieJournalEntry : JournalEntry
    {
        public Die DieMoved { get; private set; }
        public Location ToLocation { get; private set; }
        public Location FromLocation { get; private set; }

        public MoveDieJournalEntry(Game game, Die die, Location fromLocation, Location toLocation) : base(game)
        {
            DieMoved = die;
            FromLocation = fromLocation;
            ToLocation = toLocation;
        }
    }
}
