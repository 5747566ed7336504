/*
 * Previews the consequences a hero stands to suffer from the challenge boxes before any effect
 * that changes them is applied. ConsequencesPreview sums wounds, time and poison from boxes that
 * are not fully covered, and skulls from boxes that are. It then adds the signed adjustments
 * recorded as ConsequencesAdjustmentEntry objects, each tied to a source effect. Each total is
 * recomputed from the boxes and entries whenever it is read, and is clamped to no less than zero.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    //Used for checking how consequences stand to be changed before using any skills or items that would change them
    public class ConsequencesAdjustmentEntry
    {
        public EffectController SourceEffectController { get; private set; }
        public int Wounds { get; private set; }
        public int Time { get; private set; }
        public int Skulls { get; private set; }
        public int Poison { get; private set; }

        //This is some mojo that enables us to make predictive calculations during skill and item activations.
        //After considering theresults of the calculation, we can tell the view that we aren't actually spending the skill
        public bool IsAssumption { get; private set; }

        /// <summary>
        /// Note the parameter order wounds, time, poison, skulls, which differs from the property
        /// order.
        /// </summary>
        public ConsequencesAdjustmentEntry(EffectController sourceEffectController, int wounds, int time, int poison, int skulls, bool isAssumption)
        {
            this.SourceEffectController = sourceEffectController;
            this.Wounds = wounds;
            this.Time = time;
            this.Poison = poison;
            this.Skulls = skulls;
            this.IsAssumption = isAssumption;
        }
	}

	public class ConsequencesPreview
    {
        private List<ConsequencesAdjustmentEntry> _consequencesAdjustmentEntries;
        public IEnumerable<ConsequencesAdjustmentEntry> ConsequencesAdjustmentEntries { get { return _consequencesAdjustmentEntries; } }
        /// <summary>
        /// Kept as the enumerable passed in, so the box totals query it again on every read.
        /// </summary>
        public IEnumerable<ChallengeBoxController> ChallengeBoxControllers { get; private set; }

        public int TotalWoundsFromChallengeBoxes
        {
            get
            {
                return Math.Max(0, ChallengeBoxControllers
                .Where(cbc => !cbc.IsFullyCovered)
                .Select(cbc => cbc.ConsequenceWounds)
                .Sum());
            }
        }

        public int TotalTimeFromChallengeBoxes
        {
            get
            {
                return Math.Max(0, ChallengeBoxControllers
                .Where(cbc => !cbc.IsFullyCovered)
                .Select(cbc => cbc.ConsequenceTime)
                .Sum());
            }
        }

        /// <summary>
        /// Unlike the other three totals, skulls come only from boxes that are fully covered.
        /// </summary>
        public int TotalSkullsFromChallengeBoxes
        {
            get
            {
                return Math.Max(0, ChallengeBoxControllers
                .Where(cbc => cbc.IsFullyCovered)
                .Select(cbc => cbc.ConsequenceSkulls)
                .Sum());
            }
        }

        public int TotalPoisonFromChallengeBoxes
        {
            get
            {
                return Math.Max(0, ChallengeBoxControllers
                .Where(cbc => ! cbc.IsFullyCovered)
                .Select(cbc => cbc.ConsequencePoison)
                .Sum());
            }
        }

        public int TotalWoundsFromBoxesAndEffects
        {
            get
            {
                // The box total is clamped first and then again after the entries are added. Box
                // wounds of 3 with entries of -2 and -2 gives 3 - 4 = -1, reported as 0.
                return Math.Max(0, TotalWoundsFromChallengeBoxes + ConsequencesAdjustmentEntries.Select(e => e.Wounds).Sum());
            }
        }

        public int TotalTimeFromBoxesAndEffects
        {
            get
            {
                return Math.Max(0, TotalTimeFromChallengeBoxes + ConsequencesAdjustmentEntries.Select(e => e.Time).Sum());
            }
        }

        public int TotalSkullsFromBoxesAndEffects
        {
            get
            {
                return Math.Max(0, TotalSkullsFromChallengeBoxes + ConsequencesAdjustmentEntries.Select(e => e.Skulls).Sum());
            }
        }

        public int TotalPoisonFromBoxesAndEffects
        {
            get
            {
                return Math.Max(0, TotalPoisonFromChallengeBoxes + ConsequencesAdjustmentEntries.Select(e => e.Poison).Sum());
            }
        }

        /// <summary>
        /// The preview starts with no adjustment entries, so the combined totals equal the box
        /// totals until entries are added.
        /// </summary>
        public ConsequencesPreview(IEnumerable<ChallengeBoxController> challengeBoxesCausingConsequences)
        {
            this.ChallengeBoxControllers = challengeBoxesCausingConsequences;
            this._consequencesAdjustmentEntries = new List<ConsequencesAdjustmentEntry>();
        }

        /// <summary>
        /// Entries are kept in the order added, and each one, including those marked IsAssumption,
        /// counts toward the combined totals.
        /// </summary>
        public void AddConsequencesAdjusmentEntry(ConsequencesAdjustmentEntry entry)
        {
            this._consequencesAdjustmentEntries.Add(entry);
        }
	}
}
