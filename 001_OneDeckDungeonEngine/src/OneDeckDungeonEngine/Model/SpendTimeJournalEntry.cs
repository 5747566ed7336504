/*
 * Journal record of an amount of time spent and the reason for spending it, both fixed when the
 * entry is built.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class SpendTimeJournalEntry : JournalEntry
    {
        public int AmountOfTimeSpent { get; private set; }
        /// <summary>
        /// The property has the same name as its enum type.
        /// </summary>
        public SpendTimeReason SpendTimeReason { get; private set; }

        public SpendTimeJournalEntry(Game game, int amountOfTimeSpent, SpendTimeReason reason) : base(game)
        {
            AmountOfTimeSpent = amountOfTimeSpent;
            SpendTimeReason = reason;
        }
    }
}
