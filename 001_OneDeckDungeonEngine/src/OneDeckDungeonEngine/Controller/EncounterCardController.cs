/*
 * Wraps an encounter card model for the engine. Most properties read straight through to the card,
 * while the constructor builds one sub-controller for each flag set on the card: foe, peril, skill
 * reward and potion reward. ChallengeController then picks the foe or peril controller, and the
 * consequence totals sum over that controller's challenge boxes. Instances sort by experience
 * points through CompareTo. The two loot checks consult whichever option is currently selected on
 * the peril, if there is one.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class EncounterCardController : CardController, System.IComparable<EncounterCardController>
    {
        /// <summary>
        /// Casts the base card, which holds because the constructor only accepts an EncounterCard.
        /// </summary>
        private EncounterCard EncounterCard
        {
            get
            {
                return (EncounterCard)Card;
            }
        }

        public int ExperiencePoints
        {
            get
            {
                return EncounterCard.ExperiencePoints;
            }
        }

        public IEnumerable<Item> Items
        {
            get
            {
                return EncounterCard.Items;
            }
        }

        /// <summary>
        /// Any card that is not a foe is reported as Peril, so a card flagged as neither still
        /// yields Peril here even though ChallengeController returns null for it.
        /// </summary>
        public EncounterType EncounterType
        {
            get
            {
                if (IsFoe)
                {
                    return Engine.EncounterType.Combat;
                }

                return Engine.EncounterType.Peril;
            }
        }

        public ChallengeType ChallengeType
        {
            get
            {
                return EncounterCard.ChallengeType;
            }
        }

        public FoeController FoeController { get; private set; }

        public PerilController PerilController { get; private set; }

        /// <summary>
        /// Foe is checked before peril. This returns null when the card is neither, so the
        /// consequence totals below need a foe or peril card.
        /// </summary>
        public ChallengeController ChallengeController
        {
            get
            {
                if (IsFoe)
                {
                    return FoeController;
                }
                else if (IsPeril)
                {
                    return PerilController;
                }
                else
                {
                    return null;
                }
            }
        }

        public RewardType RewardType
        {
            get
            {
                return EncounterCard.RewardType;
            }
        }

        public SkillController SkillController { get; private set; }

        public PotionController PotionController { get; private set; }

        public bool IsFoe
        {
            get
            {
                return EncounterCard.IsFoe;
            }
        }

        public bool IsPeril
        {
            get
            {
                return EncounterCard.IsPeril;
            }
        }

        public bool HasSkillReward
        {
            get
            {
                return EncounterCard.HasSkillReward;
            }
        }

        public bool HasPotionReward
        {
            get
            {
                return EncounterCard.HasPotionReward;
            }
        }


        public bool IsDoorOpen
        {
            get
            {
                return EncounterCard.IsDoorOpen;
            }
        }

        public bool IsDoorClosed
        {
            get
            {
                return !IsDoorOpen;
            }
        }

        /// <summary>
        /// Adds ConsequenceWounds over every challenge box of the foe or peril. For a peril there
        /// is one box per option, so both options count: boxes with 2 and 1 wounds give 3.
        /// </summary>
        public int TotalConsequenceWounds
        {
            get
            {
                return ChallengeController.ChallengeBoxControllers.Select(c => c.ConsequenceWounds).Sum();
            }
        }

        public int TotalConsequenceTime
        {
            get
            {
                return ChallengeController.ChallengeBoxControllers.Select(c => c.ConsequenceTime).Sum();
            }
        }

        /// <summary>
        /// Resolved through the owning location, which supplies the hero; null when the card has no
        /// owner location.
        /// </summary>
        public HeroCardController OwnerHeroCardController
        {
            get
            {
                if (OwnerLocationController != null)
                {
                    return OwnerLocationController.OwnerHeroCardController;
                }
                return null;
            }
        }

        public bool HasGate
        {
            get
            {
                return EncounterCard.HasGate;
            }
        }

        public bool HasLeaf
        {
            get
            {
                return EncounterCard.HasLeaf;
            }
        }


        /// <summary>
        /// Each sub-controller is created only when its flag is set, so the properties for absent
        /// parts stay null. The flags are checked independently, so one card can get both a skill
        /// and a potion controller.
        /// </summary>
        public EncounterCardController(GameController gameController, EncounterCard card) : base(gameController, card)
        {
            if (IsFoe)
            {
                FoeController = new FoeController(gameController, EncounterCard.Foe);
            }

            if (IsPeril)
            {
                PerilController = new PerilController(gameController, EncounterCard.Peril);
            }

            if (HasSkillReward)
            {
                SkillController = new SkillController(gameController, EncounterCard.Skill);
            }

            if (HasPotionReward)
            {
                PotionController = new PotionController(gameController, EncounterCard.Potion);
            }
        }

        /// <summary>
        /// The foe part is checked before the peril part and the skill reward before the potion.
        /// Only one of each pair appears, even if both flags are set.
        /// </summary>
        public override string ToString()
        {
            string foeOrPerilString = "";
            if (IsFoe)
            {
                foeOrPerilString = "FoeController=" + FoeController.ToString();
            }
            else if(IsPeril)
            {
                foeOrPerilString = "PerilController=" + PerilController.ToString();
            }

            string skillOrPotionString = "";
            if (HasSkillReward)
            {
                skillOrPotionString = "SkillController=" + SkillController.ToString();
            }
            else if(HasPotionReward)
            {
                skillOrPotionString = "PotionController=" + PotionController.ToString();
            }

            return string.Format("[EncounterCardController: ExperiencePoints={0}, Items=[{1}], ChallengeType={2},\n{3}, RewardType={4},\n{5}]",
                ExperiencePoints, Items.ToCommaList(), ChallengeType, foeOrPerilString, RewardType, skillOrPotionString);
        }

        #region IComparable Implementation

        /// <summary>
        /// Orders by experience points only, ascending when used for sorting. A null other gives 0,
        /// the same result as equal experience.
        /// </summary>
        public int CompareTo(EncounterCardController otherEncounter)
        {
            if (otherEncounter == null)
                return 0;

            //Compare experience points.
            return ExperiencePoints.CompareTo(otherEncounter.ExperiencePoints);
        }

        /// <summary>
        /// Returns true if the player can claim loot as an item.
        /// </summary>
        /// <returns>True if the player can claim loot as an item.</returns>
        public bool CanClaimLootAsItem()
        {
            // True unless a peril has a selected option whose LootType is set to something other
            // than Item. A foe card, a peril with no option chosen, or an option without a
            // LootType all allow it. An option with LootType.SkillOrPotion does not.
            return PerilController == null ||
                   PerilController.CurrentPerilOptionController == null ||
                   !PerilController.CurrentPerilOptionController.LootType.HasValue ||
                   PerilController.CurrentPerilOptionController.LootType.Value == LootType.Item;
        }

        public bool CanClaimLootAsSkillOrPotion()
        {
            // Mirrors CanClaimLootAsItem: only a selected peril option whose LootType is set to
            // Item blocks this.
            return PerilController == null ||
                   PerilController.CurrentPerilOptionController == null ||
                   !PerilController.CurrentPerilOptionController.LootType.HasValue ||
                   PerilController.CurrentPerilOptionController.LootType.Value == LootType.SkillOrPotion;
        }

        #endregion IComparable Implementation
    }
}
