/*
 * Collects an ordered, append-only log of game events. Each Record method wraps its arguments in a
 * specific JournalEntry subtype, which stamps the game's current turn, round and floor at the time
 * of the call, and adds it to the end of the list. The Find methods are typed wrappers over
 * FindJournalEntries, which filters the log by entry type and an optional predicate. Nothing is
 * removed or deduplicated, so recording the same event twice yields two entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class Journal
    {
        /// <summary>
        /// Kept in recording order, and every Find result keeps that order.
        /// </summary>
        private List<JournalEntry> _journalEntries;
        public IEnumerable<JournalEntry> JournalEntries { get { return _journalEntries; } }


        public Journal()
        {
            _journalEntries = new List<JournalEntry>();
        }

        public void RecordUseSkillEntry(Game game, Skill skillUsed)
        {
            _journalEntries.Add(new UseSkillJournalEntry(game, skillUsed));
        }

        public void RecordOpenDoorEntry(Game game, EncounterCard door)
        {
            _journalEntries.Add(new OpenDoorJournalEntry(game, door));
        }

        public void RecordUsePotionEntry(Game game, Potion potionUsed)
        {
            _journalEntries.Add(new UsePotionJournalEntry(game, potionUsed));
        }

        public void RecordMoveDieEntry(Game game, Die die, Location fromLocation, Location toLocation)
        {
            _journalEntries.Add(new MoveDieJournalEntry(game, die, fromLocation, toLocation));
        }

        public void RecordPreventWoundsEntry(Game game, int numberOfWoundsPrevented, BaseModel source)
        {
            _journalEntries.Add(new PreventWoundsJournalEntry(game, numberOfWoundsPrevented, source));
        }
        /// <summary>
        /// The rolled value is passed and stored as a separate integer alongside the die object.
        /// </summary>
        public void RecordRollDieJournalEntry(Game game, HeroCard heroRollingDie, Die die, int dieValueRolled)
        {
            RollDieJournalEntry rollDieJournalEntry = new RollDieJournalEntry(game, heroRollingDie, die, dieValueRolled);
            _journalEntries.Add(rollDieJournalEntry);
        }

        /// <summary>
        /// Also stores the Challenge that was in play when the die was rolled.
        /// </summary>
        public void RecordInitialDieRollJournalEntry(Game game, HeroCard heroRollingDie, Die die, int dieValueRolled, Challenge challengeWhenDieWasRolled)
        {
            InitialDieRollJournalEntry initialDieRollJournalEntry = new InitialDieRollJournalEntry(game, heroRollingDie, die, dieValueRolled, challengeWhenDieWasRolled);
            _journalEntries.Add(initialDieRollJournalEntry);
        }

        /// <summary>
        /// This overload records damage to a hero and the next one damage to a boss. Both produce
        /// the same TakeDamageJournalEntry type, so FindTakeDamageJournalEntries returns both
        /// kinds.
        /// </summary>
        public void RecordTakeDamageJournalEntry(Game game, HeroCard heroTakingDamage, int amountOfDamageTaken, TakeDamageReason reason)
        {
            TakeDamageJournalEntry takeDamageJournalEntry = new TakeDamageJournalEntry(game, heroTakingDamage, amountOfDamageTaken, reason);
            _journalEntries.Add(takeDamageJournalEntry);
        }

        public void RecordTakeDamageJournalEntry(Game game, Boss bossTakingDamage, int amountOfDamageTaken, TakeDamageReason reason)
        {
            TakeDamageJournalEntry takeDamageJournalEntry = new TakeDamageJournalEntry(game, bossTakingDamage, amountOfDamageTaken, reason);
            _journalEntries.Add(takeDamageJournalEntry);
        }

        public void RecordEnterRoomJournalEntry(Game game, EncounterCard roomEntered)
        {
            EnterRoomJournalEntry enterRoomJournalEntry = new EnterRoomJournalEntry(game, roomEntered);
            _journalEntries.Add(enterRoomJournalEntry);
        }

        public void RecordSufferConsequencesJournalEntry(Game game, EncounterCard encounterCard, IEnumerable<ChallengeBox> uncoveredChallengeBoxes)
        {
            SufferConsequencesJournalEntry sufferConsequencesJournalEntry = new SufferConsequencesJournalEntry(game, encounterCard, uncoveredChallengeBoxes);
            _journalEntries.Add(sufferConsequencesJournalEntry);
        }

        public void RecordSpendTimeJournalEntry(Game game, int amountOfTimeSpent, SpendTimeReason reason)
        {
            SpendTimeJournalEntry takeDamageJournalEntry = new SpendTimeJournalEntry(game, amountOfTimeSpent, reason);
            _journalEntries.Add(takeDamageJournalEntry);
        }


        /// <summary>
        /// This finder and the next two take an optional predicate. The other finders require an
        /// argument but also accept null, which returns every entry of the type.
        /// </summary>
        public IEnumerable<UseSkillJournalEntry> FindUseSkillEntries(Func<UseSkillJournalEntry, bool> criteria = null)
        {
            return FindJournalEntries(criteria);
        }

        public IEnumerable<OpenDoorJournalEntry> FindOpenDoorEntries(Func<OpenDoorJournalEntry, bool> criteria = null)
        {
            return FindJournalEntries(criteria);
        }

        public IEnumerable<UsePotionJournalEntry> FindUsePotionEntries(Func<UsePotionJournalEntry, bool> criteria = null)
        {
            return FindJournalEntries(criteria);
        }

        public IEnumerable<MoveDieJournalEntry> FindMoveDieJournalEntries(Func<MoveDieJournalEntry, bool> criteria)
        {
            return FindJournalEntries(criteria);
        }


        public IEnumerable<PreventWoundsJournalEntry> FindPreventWoundsJournalEntry(Func<PreventWoundsJournalEntry, bool> criteria)
        {
            return FindJournalEntries<PreventWoundsJournalEntry>(criteria);
        }

        /// <summary>
        /// OfType keeps entries of T or of any type derived from T. Both OfType and Where are
        /// deferred, so the result reads the live list when it is enumerated: entries recorded
        /// later show up, and recording while enumerating throws InvalidOperationException. For
        /// example, FindJournalEntries&lt;UseSkillJournalEntry&gt;(e =&gt; e.FloorNumber == 2)
        /// yields the skill uses on floor 2 in the order they were recorded.
        /// </summary>
        public IEnumerable<T> FindJournalEntries<T>(Func<T, bool> criteria) where T : JournalEntry
        {
            IEnumerable<T> journalEntriesOfType = JournalEntries.OfType<T>();
            if (criteria != null)
            {
                return journalEntriesOfType.Where(criteria);
            }
            return journalEntriesOfType;
        }

        public IEnumerable<RollDieJournalEntry> FindRollDieJournalEntries(Func<RollDieJournalEntry, bool> criteria)
        {
            return FindJournalEntries(criteria);
        }

        public IEnumerable<TakeDamageJournalEntry> FindTakeDamageJournalEntries(Func<TakeDamageJournalEntry, bool> criteria)
        {
            return FindJournalEntries(criteria);
        }

        public IEnumerable<InitialDieRollJournalEntry> FindInitialDieRollJournalEntries(Func<InitialDieRollJournalEntry, bool> criteria)
        {
            return FindJournalEntries(criteria);
        }

        public IEnumerable<EnterRoomJournalEntry> FindEnterRoomJournalEntries(Func<EnterRoomJournalEntry, bool> criteria)
        {
            return FindJournalEntries(criteria);
        }

        public IEnumerable<SufferConsequencesJournalEntry> FindSufferConsequencesJournalEntries(Func<SufferConsequencesJournalEntry, bool> criteria)
        {
            return FindJournalEntries(criteria);
        }

        public IEnumerable<SpendTimeJournalEntry> FindSpendTimeJournalEntries(Func<SpendTimeJournalEntry, bool> criteria)
        {
            return FindJournalEntries(criteria);
        }
    }
}
