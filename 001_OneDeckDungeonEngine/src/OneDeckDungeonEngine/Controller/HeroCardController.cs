/*
 * Wraps a hero card model and exposes its stats, skills and locations as controllers. The
 * constructor builds the heroic feat, innate skill, optional basic skill card controller, talent
 * controllers and finally the four location controllers, so everything that reads a location
 * (items, gained skills, skill lists and counts) works only once construction is done. Totals
 * combine the model's innate values with counts taken from encounter cards sitting in the item
 * location. Skill lists are rebuilt on every read from the innate skill, the basic skill, the
 * talents and encounter cards in the skill location, so they follow the current card positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class HeroCardController : CardController
    {
        HeroCard HeroCard
        {
            get
            {
                // The constructor only accepts a HeroCard and passes it to the base, so this cast
                // always matches the bound card.
                return (HeroCard)Card;
            }
        }

        /// <summary>
        /// Gets the total strength of the hero.
        /// </summary>
        public int TotalStrength
        {
            get
            {
                // Example: innate strength 2 plus 3 strength items gives 5.
                return InnateStrength + ItemStrength;
            }
        }

        public int ItemStrength
        {
            get
            {
                // Each matching entry on each encounter card in the item location adds one; see
                // GetStatFromItems.
                return GetStatFromItems(Item.Strength);
            }
        }

        /// <summary>
        /// Gets the innate strength of the hero (item strength not considered).
        /// </summary>
        public int InnateStrength
        {
            get
            {
                return HeroCard.Strength;
            }
        }

        /// <summary>
        /// Gets the total agility of the hero.
        /// </summary>
        public int TotalAgility
        {
            get
            {
                return InnateAgility + ItemAgility;
            }
        }

        public int ItemAgility
        {
            get
            {
                return GetStatFromItems(Item.Agility);
            }
        }

        /// <summary>
        /// Gets the innate agility of the hero (item agility not considered).
        /// </summary>
        public int InnateAgility
        {
            get
            {
                return HeroCard.Agility;
            }
        }

        /// <summary>
        /// Gets the total magic of the hero.
        /// </summary>
        public int TotalMagic
        {
            get
            {
                return InnateMagic + ItemMagic;
            }
        }

        public int ItemMagic
        {
            get
            {
                return GetStatFromItems(Item.Magic);
            }
        }

        /// <summary>
        /// Gets the innate magic of the hero (item magic not considered).
        /// </summary>
        public int InnateMagic
        {
            get
            {
                return HeroCard.Magic;
            }
        }

        /// <summary>
        /// Gets the total health of the hero.
        /// </summary>
        public int TotalHealth
        {
            get
            {
                // Bonus health is kept on the model apart from innate health, and all three parts
                // are summed.
                return InnateHealth + BonusHealth + ItemHealth;
            }
        }

        public int ItemHealth
        {
            get
            {
                return GetStatFromItems(Item.Health);
            }
        }

        public int InnateHealth
        {
            get
            {
                return HeroCard.Health;
            }
        }

        public int BonusHealth
        {
            get
            {
                return HeroCard.BonusHealth;
            }
        }

        /// <summary>
        /// Gets the number of wounds the hero has.
        /// </summary>
        public int Wounds
        {
            get
            {
                return HeroCard.Wounds;
            }
        }

        /// <summary>
        /// Gets the current health of the hero.
        /// </summary>
        public int CurrentHealth
        {
            get
            {
                // Example: innate 5, bonus 1 and item health 2 give 8, and 3 wounds leave 5. No
                // clamping is done here, so wounds above the total give a negative value.
                return TotalHealth - Wounds;
            }
        }

        public int CardSide
        {
            get
            {
                return HeroCard.CardSide;
            }
        }

        public SkillController InnateSkillController
        {
            get;
            private set;
        }

        public HeroicFeatController HeroicFeatController
        {
            get;
            private set;
        }

        public LocationController DicePool
        {
            get;
            private set;
        }

        public LocationController ItemLocation
        {
            get;
            private set;
        }

        public LocationController SkillLocation
        {
            get;
            private set;
        }

        public LocationController TokenLocation
        {
            get;
            private set;
        }

        /// <summary>
        /// Filled once by CreateLocations in the fixed order dice pool, items, skills, tokens.
        /// </summary>
        private List<LocationController> _locationControllers;
        public IEnumerable<LocationController> LocationControllers
        {
            get
            {
                return _locationControllers;
            }
        }

        public IEnumerable<SkillController> GainedSkillControllers
        {
            get
            {
                // Deferred LINQ query, evaluated again on each enumeration; only encounter cards
                // in the skill location that report a skill reward add their skill controller.
                return SkillLocation.CardControllers
                    .Where(cc => cc.IsEncounter)
                    .Select(cc => cc.ToEncounter())
                    .Where(ecc => ecc.HasSkillReward)
                    .Select(ecc => ecc.SkillController);
            }
        }

        public SkillController BasicSkillController
        {
            get
            {
                // Heroes built without a basic skill card have no controller here, so null is
                // returned and SkillControllers leaves it out.
                if (BasicSkillCardController != null)
                    return BasicSkillCardController.SkillController;
                return null;
            }
        }

        public BasicSkillCardController BasicSkillCardController
        {
            get;
            private set;
        }

        public IEnumerable<SkillController> SkillControllers
        {
            get
            {
                // A new list is built on each read in the order innate, basic (if any), talents,
                // gained, so callers may change the returned list without affecting the hero.
                List<SkillController> skillControllers = new List<SkillController>()
                {
                    InnateSkillController
                };

                if (BasicSkillController != null)
                    skillControllers.Add(BasicSkillController);

                skillControllers.AddRange(TalentSkillControllers);
                skillControllers.AddRange(GainedSkillControllers);

                return skillControllers;
            }
        }

        /// <summary>
        /// Gets the number of innate skills.
        /// </summary>
        public int NumberOfInnateSkills
        {
            get
            {
                // Fixed at 1 because SkillControllers always starts with the single innate skill
                // controller.
                return 1;
            }
        }

        /// <summary>
        /// Gets the number of basic skills.
        /// </summary>
        public int NumberOfBasicSkills
        {
            get
            {
                // Counted over the full skill list by each controller's own flag rather than from
                // the presence of BasicSkillCardController.
                return SkillControllers.Where(sc => sc.IsBasicSkill).Count();
            }
        }

        /// <summary>
        /// Gets the number of talent skills.
        /// </summary>
        public int NumberOfTalentSkills
        {
            get
            {
                return TalentSkillControllers.Count();
            }
        }

        /// <summary>
        /// Gets the number of skills gained through encounters.
        /// </summary>
        public int NumberOfGainedSkills
        {
            get
            {
                return GainedSkillControllers.Count();
            }
        }

        /// <summary>
        /// Gets the total number of all types of skill.
        /// </summary>
        /// <value>
        /// The total number of skills.
        /// </value>
        public int TotalNumberOfSkills
        {
            get
            {
                // Example: innate 1, basic 1, two talents and one gained skill give 5.
                return SkillControllers.Count();
            }
        }

        public int NumberOfItems
        {
            get
            {
                // Counts all cards in the item location, while stat bonuses come only from
                // encounter cards there.
                return ItemLocation.NumberOfCards;
            }
        }

        private List<SkillController> _talentSkillControllers;
        public IEnumerable<SkillController> TalentSkillControllers
        {
            get
            {
                return _talentSkillControllers;
            }
        }

        public int NumberOfPoisonTokens
        {
            get
            {
                // Read straight from the model's token location rather than through the
                // TokenLocation controller.
                return HeroCard.TokenLocation.PoisonTokens;
            }
        }

        public HeroCardController(GameController gameController, HeroCard heroCard)
            : base(gameController, heroCard)
        {
            // Relies on the base constructor having already set Card, since HeroCard reads it.
            HeroicFeatController = HeroicFeatControllerFactory.CreateInstance(GameController, HeroCard.HeroicFeat);
            InnateSkillController = new SkillController(GameController, HeroCard.InnateSkill);

            if (heroCard.BasicSkillCard != null)
            {
                // The factory returns a general card controller, which is cast to the basic skill
                // subtype here.
                BasicSkillCardController = (BasicSkillCardController)CardControllerFactory.CreateInstance(GameController, heroCard.BasicSkillCard);
            }

            // Talent controllers are made before locations; neither step reads the other's
            // results.
            CreateTalentControllers();
            CreateLocations();
        }

        private void CreateLocations()
        {
            // Each location controller wraps the matching location on the model, so cards moved in
            // the model show through these controllers.
            DicePool = new LocationController(GameController, HeroCard.DicePool);
            ItemLocation = new LocationController(GameController, HeroCard.ItemLocation);
            SkillLocation = new LocationController(GameController, HeroCard.SkillLocation);
            TokenLocation = new LocationController(GameController, HeroCard.TokenLocation);

            _locationControllers = new List<LocationController>();
            _locationControllers.Add(DicePool);
            _locationControllers.Add(ItemLocation);
            _locationControllers.Add(SkillLocation);
            _locationControllers.Add(TokenLocation);
        }

        private void CreateTalentControllers()
        {
            // Created even when no talents exist, so TalentSkillControllers yields an empty
            // sequence rather than null.
            _talentSkillControllers = new List<SkillController>();

            // The null check is on Talents while the loop walks TalentSkills; each skill found
            // gets its own controller.
            if (HeroCard.Talents != null)
            {
                foreach (Skill skill in HeroCard.TalentSkills)
                {
                    _talentSkillControllers.Add(new SkillController(GameController, skill));
                }
            }
        }

        public void SetCardSide(int numberOfPlayers)
        {
            // Delegates to the model, which picks the side from the player count; CardSide reads
            // it back.
            HeroCard.SetCardSide(numberOfPlayers);
        }

        /// <summary>
        /// Gets the total strength, agility or magic given a die type.
        /// Note that if the die type is red or white (not strength, agility or magic) this
        /// function will return null.
        /// </summary>
        public int? GetStat(DieType dieType)
        {
            // Only the three stat die types map to totals; any other die type gives null, so
            // callers must handle a missing value.
            switch (dieType)
            {
                case DieType.Strength:
                    return TotalStrength;
                case DieType.Agility:
                    return TotalAgility;
                case DieType.Magic:
                    return TotalMagic;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets the total strength, agility or magic given and item type.
        /// Additionally, health may be supplied as an item type, which will result in 
        /// total health being returned.
        /// </summary>
        public int? GetStat(Item itemType)
        {
            // Differs from the die type overload by also mapping Health to TotalHealth; other item
            // values give null.
            switch (itemType)
            {
                case Item.Strength:
                    return TotalStrength;
                case Item.Agility:
                    return TotalAgility;
                case Item.Magic:
                    return TotalMagic;
                case Item.Health:
                    return TotalHealth;
                default:
                    return null;
            }
        }

        public int GetStatFromItems(Item item)
        {
            // SelectMany flattens each encounter card's item list, keeping only entries equal to
            // the requested item. Example: cards with items [Strength, Strength] and [Strength,
            // Magic] give 3 for Strength and 1 for Magic. Non-encounter cards in the location add
            // nothing, and an empty location gives 0.
            return ItemLocation.FindCardControllersAtLocation(cc => cc.IsEncounter)
                .Select(cc => cc.ToEncounter())
                .SelectMany(ecc => ecc.Items.Where(i => i == item))
                .Count();
        }

        public bool HasSkill(string skillIdentifier)
        {
            // Searches the rebuilt skill list, so skills gained or lost by moving encounter cards
            // are reflected at once.
            return SkillControllers.Any(sc => sc.Identifier == skillIdentifier);
        }

        public bool IsDieOwner(Die die)
        {
            // Compares the die's owner with this hero's model card by reference.
            return die.OwnerHeroCard == HeroCard;
        }

        public void DebugAdjustPoisonTokens(int adjustment)
        {
            // Uses the inherited poison token adjustment with this hero as target and the debug
            // reason; the adjustment may be negative to remove tokens.
            AdjustPoisonTokensOnHero(this, adjustment, MovePoisonTokensReason.Debug, null);
        }
    }

}
