/*
 * Wraps one Location model and answers questions about it for the rest of the engine: its kind,
 * owner, token counts, dice and cards. Most properties read straight through to the model. Card
 * properties turn each model card into its controller through FindCardController, so callers only
 * handle controllers. The searches narrow these collections with predicates supplied by the caller
 * and take the first match or null. The debug methods reorder the model's cards directly, and
 * GetCardByIndex guards slot-based locations against indexes past their slot count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class LocationController : BaseController
    {
        /// <summary>
        /// The wrapped model, set once by the constructor; every read-through property below
        /// depends on it.
        /// </summary>
        protected Location Location { get; set; }
        public override Model.BaseModel BaseModel
        {
            get { return Location; }
        }

        #region Cached Properties

        public IEnumerable<Die> Dice { get { return Location.Dice; } }
        /// <summary>
        /// Builds a new list on every read, mapping each model card to its controller in the
        /// model's order. Every caller going through this property, such as the searches,
        /// HasCardController and GetCardByIndex, pays one lookup per card. The searches below
        /// filter out null entries before applying their criteria.
        /// </summary>
        public IEnumerable<CardController> CardControllers
        {
            get
            {
                var controllers = new List<CardController>();
                foreach (var c in Location.Cards)
                    controllers.Add(FindCardController(c));
                return controllers;
            }
        }

        public LocationType LocationType { get { return Location.LocationType; } }

        public bool IsGeneralSupply { get { return Location.IsGeneralSupply; } }
        public bool IsDicePool { get { return Location.IsDicePool; } }
        public bool IsDeck { get { return Location.IsDeck; } }
        public bool IsDiscard { get { return Location.IsDiscard; } }
        public bool IsOutOfGame { get { return Location.IsOutOfGame; } }
        public bool IsExperiencePoints { get { return Location.IsExperiencePoints; } }
        public bool IsDoorArea { get { return Location.IsDoorArea; } }
        public bool IsHeroicFeatStorage { get { return Location.IsHeroicFeatStorage; } }

        public int NumberOfDice { get { return Location.NumberOfDice; } }

        public CardController TopCard { get { return FindCardController(Location.TopCard); } }
        public CardController BottomCard { get { return FindCardController(Location.BottomCard); } }
        public int NumberOfCards { get { return Location.NumberOfCards; } }

        /// <summary>
        /// Null when the model has no owning hero; otherwise resolved through
        /// FindHeroCardController on each read.
        /// </summary>
        public HeroCardController OwnerHeroCardController
        {
            get
            {
                if (Location.OwnerHeroCard != null)
                    return FindHeroCardController(Location.OwnerHeroCard);
                return null;
            }
        }

        public LevelController OwnerLevelController
        {
            get
            {
                if (Location.OwnerLevel != null)
                    return FindLevelController(Location.OwnerLevel);
                return null;
            }
        }

        public string Title { get { return Location.Title; } }

        public IEnumerable<EncounterCardController> EncounterCardControllers
        {
            // Keeps only non-null encounter controllers, converts each with ToEncounter and
            // preserves card order.
            get { return CardControllers.Where(cc => cc != null && cc.IsEncounter).Select(cc => cc.ToEncounter()); }
        }

        public bool IsCardSlotBased { get { return Location.IsCardSlotBased; } }
        public int? TotalNumberOfCardSlots { get { return Location.TotalNumberOfCardSlots; } }
        public int? NumberOfFilledCardSlots { get { return Location.NumberOfFilledCardSlots; } }
        public int? NumberOfEmptyCardSlots { get { return Location.NumberOfEmptyCardSlots; } }

        public int PoisonTokens { get { return Location.PoisonTokens; } }
        public int PotionTokens { get { return Location.PotionTokens; } }

        /// <summary>
        /// Picks a display name by location kind. The general supply gets a spaced name, and a
        /// tokens location is named after its owner, so a hero titled Paladin gives "Paladin's
        /// Tokens". Every other kind uses its enum name. The tokens case reads the owner's Title,
        /// so it needs OwnerHeroCardController to be non-null.
        /// </summary>
        public string Name
        {
            get
            {
                switch (LocationType)
                {
                    case LocationType.GeneralSupply:
                        return "General Supply";
                    case LocationType.Tokens:
                        return OwnerHeroCardController.Title + "'s Tokens";
                    default:
                        return LocationType.ToString();
                }
            }
        }

        #endregion
        public LocationController(GameController gameController, Location location)
            : base(gameController)
        {
            Location = location;
        }

        #region Finding Dice and Cards
        /// <summary>
        /// Searches through FindDice rather than this location's Dice, then keeps only dice whose
        /// owner is this exact model. A null criteria is replaced by one that accepts every die, so
        /// passing null returns the first die here, or null when the location has none.
        /// </summary>
        public Die FindDieAtLocation(Func<Die, bool> dieCriteria)
        {
            if (dieCriteria == null)
                dieCriteria = d => true;
            Func<Die, bool> criteria = d => d != null && d.OwnerLocation == Location && dieCriteria(d);
            return FindDice(criteria).FirstOrDefault();
        }
        /// <summary>
        /// Filters this location's own dice directly and keeps their order. Unlike
        /// FindDieAtLocation, the criteria goes straight to Where, so it must not be null.
        /// </summary>
        public IEnumerable<Die> FindDiceAtLocation(Func<Die, bool> dieCriteria)
        {
            return Dice.Where(dieCriteria);
        }
        /// <summary>
        /// Reference comparison against the wrapped model.
        /// </summary>
        public bool IsLocation(Location location)
        {
            return location == Location;
        }

        /// <summary>
        /// Null controller entries are dropped before cardCriteria runs, so the criteria never
        /// receives null.
        /// </summary>
        public IEnumerable<CardController> FindCardControllersAtLocation(Func<CardController, bool> cardCriteria)
        {
            return CardControllers.Where(cc => cc != null && cardCriteria(cc));
        }
        public CardController FindCardControllerAtLocation(string identifier)
        {
            return FindCardControllersAtLocation(cc => cc.Identifier == identifier).FirstOrDefault();
        }

        /// <summary>
        /// Only encounter cards reach encounterCriteria, and they arrive already converted with
        /// ToEncounter.
        /// </summary>
        public IEnumerable<EncounterCardController> FindEncounterCardControllersAtLocation(Func<EncounterCardController, bool> encounterCriteria)
        {
            return FindCardControllersAtLocation(cc => cc.IsEncounter).Select(cc => cc.ToEncounter()).Where(encounterCriteria);
        }

        public CardController FindCardControllerAtLocation(Func<CardController, bool> cardCriteria)
        {
            return FindCardControllersAtLocation(cardCriteria).FirstOrDefault();
        }
        public EncounterCardController FindEncounterCardControllerAtLocation(Func<EncounterCardController, bool> encounterCriteria)
        {
            return FindEncounterCardControllersAtLocation(encounterCriteria).FirstOrDefault();
        }

        #endregion
        #region Types of Dice
        public IEnumerable<Die> FindStrengthDice()
        {
            return FindDiceAtLocation(d => d.IsStrength());
        }
        public IEnumerable<Die> FindAgilityDice()
        {
            return FindDiceAtLocation(d => d.IsAgility());
        }
        public IEnumerable<Die> FindMagicDice()
        {
            return FindDiceAtLocation(d => d.IsMagic());
        }
        public IEnumerable<Die> FindHeroicDice()
        {
            return FindDiceAtLocation(d => d.IsHeroic());
        }
        #endregion

        public virtual string ToFriendlyString()
        {
            return Location.ToFriendlyString();
        }

        #region Debug Methods
        /// <summary>
        /// Matches by InstanceIdentifier among this location's own cards only. A controller whose
        /// card is not here leaves the location unchanged.
        /// </summary>
        public void DebugSetTopCard(CardController cardController)
        {
            var cardToSet = Location.FindCards(c => c.InstanceIdentifier == cardController.InstanceIdentifier).FirstOrDefault();
            if (cardToSet != null)
                Location.SetTopCard(cardToSet);
        }

        /// <summary>
        /// Uses the same lookup as DebugSetTopCard and does nothing if the card is not here.
        /// </summary>
        public void DebugSetBottomCard(CardController cardController)
        {
            var cardToSet = Location.FindCards(c => c.InstanceIdentifier == cardController.InstanceIdentifier).FirstOrDefault();
            if (cardToSet != null)
                Location.SetBottomCard(cardToSet);
        }
        #endregion
        public bool HasCardController(CardController cardController)
        {
            return CardControllers.Contains(cardController);
        }

        public bool HasDie(Die die)
        {
            return Dice.Contains(die);
        }

        /// <summary>
        /// True only when the hero owns this location and the hero's ItemLocation is this very
        /// controller. A location the hero owns but uses for something else, such as skills, gives
        /// false.
        /// </summary>
        public bool IsItemLocationOfHero(HeroCardController hero)
        {
            return OwnerHeroCardController != null && hero == OwnerHeroCardController && this == hero.ItemLocation;
        }

        /// <summary>
        /// Mirrors IsItemLocationOfHero, checked against the hero's SkillLocation.
        /// </summary>
        public bool IsSkillLocationOfHero(HeroCardController hero)
        {
            return OwnerHeroCardController != null && hero == OwnerHeroCardController && this == hero.SkillLocation;
        }

        public int? IndexOf(CardController cc)
        {
            return CardControllers.IndexOf(cc);
        }

        /// <summary>
        /// For slot-based locations, an index at or past TotalNumberOfCardSlots logs a warning and
        /// returns null. With 4 slots, index 3 returns the fourth entry and index 4 returns null.
        /// Other locations have no such check. In both cases ElementAt throws for a negative index
        /// or for one past the entries actually present.
        /// </summary>
        public CardController GetCardByIndex(int index)
        {
            if (IsCardSlotBased)
            {
                // TotalNumberOfCardSlots is read with .Value, so a slot-based location is expected
                // to report a slot count.
                if (index < TotalNumberOfCardSlots.Value)
                    return CardControllers.ElementAt(index);
                else
                    Log.Warning("GetCardSlot() was called with slot number " + index + " which is outside the range of cards in this SlotLocation: " + TotalNumberOfCardSlots);
            }
            else
                return CardControllers.ElementAt(index);
            return null;
        }
    }
}
