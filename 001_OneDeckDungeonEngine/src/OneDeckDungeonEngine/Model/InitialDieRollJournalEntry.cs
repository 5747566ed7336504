/*
 * Journal record of a hero's first roll of a die: which hero, which die, the value it showed and
 * the challenge in effect at that moment. The constructor sets each property once; the private
 * setters keep outside code from changing them.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class InitialDieRollJournalEntry : JournalEntry
    {
        public HeroCard HeroThatRolledDie { get; private set; }
        public Die DieRolled { get; private set; }
        /// <summary>
        /// A plain int copied when the entry is built, so a later change made through DieRolled
        /// does not alter this value.
        /// </summary>
        public int DieValueAfterRoll { get; private set; }
        public Challenge ChallengeWhenDieWasRolled { get; private set; }

        public InitialDieRollJournalEntry(Game game, HeroCard heroRollingDie, Die dieRolled, int valueAfterRoll, Challenge challengeWhenDieWasRolled) : base(game)
        {
            HeroThatRolledDie = heroRollingDie;
            DieRolled = dieRolled;
            DieValueAfterRoll = valueAfterRoll;
            ChallengeWhenDieWasRolled = challengeWhenDieWasRolled;
        }
    }
}
