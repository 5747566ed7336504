using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// A controller for a card.
    /// </summary>
    public class CardController : BaseController
    {
        /// <summary>
        /// Binds this controller to a card model instance.
        /// </summary>
        protected Card Card
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the base model.
        /// </summary>
        public override BaseModel BaseModel
        {
            get
            {
                // Exposes the bound card so that base-controller logic can treat every controller
                // uniformly.
                return Card;
            }
        }

        /// <summary>
        /// Gets the card's identifier.
        /// </summary>
        public string Identifier
        {
            get
            {
                return Card.Identifier;
            }
        }

        /// <summary>
        /// Gets the card's title.
        /// </summary>
        public string Title
        {
            get
            {
                return Card.Title;
            }
        }

        /// <summary>
        /// Gets the type of the card.
        /// </summary>
        public CardType CardType
        {
            get
            {
                return Card.CardType;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this card is a stairs card.
        /// </summary>
        public bool IsStairs
        {
            get
            {
                return Card.IsStairs;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this card is the encounter card.
        /// </summary>
        public bool IsEncounter
        {
            get
            {
                return Card.IsEncounter;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this card is the dungeon card.
        /// </summary>
        public bool IsDungeon
        {
            get
            {
                return Card.IsDungeon;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this card is a hero card.
        /// </summary>
        public bool IsHero
        {
            get
            {
                return Card.IsHero;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this card is a basic skill card.
        /// </summary>
        public bool IsBasicSkill
        {
            get
            {
                return Card.IsBasicSkill;
            }
        }

        /// <summary>
        /// Gets the owner location controller.
        /// </summary>
        public LocationController OwnerLocationController
        {
            get
            {
                // Looked up again on every access rather than cached, so the result follows the
                // card when its owner location changes.
                return FindLocationController(Card.OwnerLocation);
            }
        }

        /// <summary>
        /// Gets the instance identifier.
        /// </summary>
        public int InstanceIdentifier
        {
            get
            {
                return Card.InstanceIdentifier;
            }
        }

        /// <summary>
        /// Gets the expansion identifier.
        /// </summary>
        public string ExpansionIdentifier
        {
            get
            {
                return Card.ExpansionIdentifier;
            }
        }

        /// <summary>
        /// The card is fixed at construction and the setter is private, so a controller stays bound
        /// to one card for its lifetime.
        /// </summary>
        public CardController(GameController gameController, Card card)
            : base(gameController)
        {
            Card = card;
        }

        /// <summary>
        /// Determines whether this instance is the card associated with this card controller.
        /// </summary>
        public bool IsCard(Card card)
        {
            // Compares with the bound card using Card's == operator, so a different card with the
            // same Identifier does not match.
            return (card == Card);
        }

        /// <summary>
        /// Determines whether this instance is one of the cards provided.
        /// </summary>
        /// <param name="cards">The cards to check against this instance.</param>
        public bool IsOneOfTheseCards(IEnumerable<Card> cards)
        {
            // Uses the default equality comparer for Card; a null sequence throws
            // ArgumentNullException rather than returning false.
            return cards.Contains(Card);
        }

        /// <summary>
        /// A direct cast: throws InvalidCastException unless the runtime type is
        /// EncounterCardController, so check IsEncounter first. The same applies to the other To
        /// methods.
        /// </summary>
        public EncounterCardController ToEncounter()
        {
            return (EncounterCardController)this;
        }

        public DungeonCardController ToDungeon()
        {
            return (DungeonCardController)this;
        }

        public HeroCardController ToHero()
        {
            return (HeroCardController)this;
        }

        public StairsCardController ToStairs()
        {
            return (StairsCardController)this;
        }

        public override string ToString()
        {
            // Uses the runtime type name, so subclasses such as HeroCardController show their own
            // name without overriding this.
            return string.Format("[{0}: Identifier={1}]", GetType().Name, Identifier);
        }
    }
}
