/*
 * Records one potion use together with the turn, round and floor stamped by JournalEntry.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class UsePotionJournalEntry : JournalEntry
    {
        public Potion PotionUsed { get; private set; }

        public UsePotionJournalEntry(Game game, Potion potion):base(game)
        {
            PotionUsed = potion;
        }
    }
}
