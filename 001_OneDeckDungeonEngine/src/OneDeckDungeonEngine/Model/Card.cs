/*
 * Abstract base for every game card: it holds a type tag, a title, the location that owns the card
 * and a serial number taken from a counter shared by all cards. The Is… checks and the
 * ToEncounter/ToHero downcasts are all driven by the CardType tag, not by the runtime class.
 * Subclasses supply Definition, which ExpansionIdentifier reads through.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public abstract class Card : BaseModel
    {
        /// <summary>
        /// Public static counter shared by every Card; each constructor takes its current value and
        /// then increments it, so the first card built gets 0, the next 1, and so on.
        /// </summary>
        public static int InstanceIndex = 0;
        public int InstanceIdentifier { get; private set; }
        public string Title { get; private set; }
        public CardType CardType { get; protected set; }
        public Location OwnerLocation { get; private set; }
        public bool IsEncounter { get { return CardType == CardType.Encounter; } }
        public bool IsDungeon { get { return CardType == CardType.Dungeon; } }
        public bool IsHero { get { return CardType == CardType.Hero; } }
        public bool IsBasicSkill { get { return CardType == CardType.BasicSkill; } }
        public bool IsStairs { get { return CardType == CardType.Stairs; } }
        public abstract BaseDefinition Definition { get; }
        /// <summary>
        /// Yields null instead of throwing when the subclass has no definition attached.
        /// </summary>
        public string ExpansionIdentifier
        {
            get
            {
                if (Definition != null)
                {
                    return Definition.ExpansionIdentifier;
                }
                else
                {
                    return null;
                }
            }
        }

        public Card(CardType cardType, string identifier, string title)
        {
            CardType = cardType;
            Identifier = identifier;
            // A null title falls back to the identifier, so a card built with ("goblin", null)
            // gets Title "goblin".
            Title = title ?? identifier;
            InstanceIdentifier = InstanceIndex++;
        }

        /// <summary>
        /// Only records the owner; the Location's own contents are not changed here.
        /// </summary>
        public void SetLocation(Location location)
        {
            OwnerLocation = location;
        }

        /// <summary>
        /// Returns null when the tag is not Encounter, and also when the tag says Encounter but the
        /// object is not an EncounterCard, because "as" yields null.
        /// </summary>
        public EncounterCard ToEncounter()
        {
            if (IsEncounter)
            {
                return this as EncounterCard;
            }
            else
            {
                return null;
            }
        }

        public HeroCard ToHero()
        {
            if (IsHero)
            {
                return this as HeroCard;
            }
            else
            {
                return null;
            }
        }

        public override string ToString()
        {
            return string.Format("[Card: Identifier={0}, Title={1}, CardType={2}, OwnerLocation={3}, IsEncounter={4}, IsDungeon={5}, IsHero={6}, IsBasicSkill={7}, IsStairs={8}]", Identifier, Title, CardType, OwnerLocation, IsEncounter, IsDungeon, IsHero, IsBasicSkill, IsStairs);
        }
    }
}
