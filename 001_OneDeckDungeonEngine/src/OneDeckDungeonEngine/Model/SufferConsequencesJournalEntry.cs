/*
 * Journal record of suffering consequences on an encounter card, keeping the challenge boxes left
 * uncovered. The boxes are copied into a private list when the entry is built, and callers read
 * them only as a sequence or a count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class SufferConsequencesJournalEntry : JournalEntry
    {
        private List<ChallengeBox> _uncoveredChallegeBoxes;
        public EncounterCard EncounterCard { get; private set; }

        public IEnumerable<ChallengeBox> UncoveredChallengeBoxes
        {
            get { return _uncoveredChallegeBoxes; }
        }
            

        public int NumberOfUncoveredChallengeBoxes
        {
            // Counts the private list on each call; a List's count is read directly, not
            // enumerated.
            get { return UncoveredChallengeBoxes.Count(); }
        }

        public SufferConsequencesJournalEntry(Game game, EncounterCard encounterCard, IEnumerable<ChallengeBox> uncoveredChallengeBoxes) : base(game)
        {
            EncounterCard = encounterCard;
            // ToList copies the sequence, so later changes to the caller's collection do not reach
            // this entry; a null sequence throws here.
            _uncoveredChallegeBoxes = uncoveredChallengeBoxes.ToList();
        }
    }
}
