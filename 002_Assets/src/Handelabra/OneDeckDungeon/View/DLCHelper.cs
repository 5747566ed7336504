/*
 * Decides which heroes, dungeons, potions, focuses and basic skills may be used, from the products
 * DLCManager lists as purchased. Core game content is always open. A deck opens when a purchased
 * product has a payout of subtype Deck naming it, and a single hero or dungeon can also open
 * through a payout whose subtype is its card type and whose data is its identifier. The list
 * properties filter lazily, so they reflect purchases at the moment they are enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// Which content may be played: the base game always, the rest once a purchased product pays it out (DLCManager's valid receipts).
    /// </summary>
    public static class DLCHelper
    {
        /// <summary>
        /// The payout subtype marking a whole deck; that payout's data must equal the DeckType
        /// name, such as "ForestOfShadows".
        /// </summary>
        private const string DeckPayoutSubtype = "Deck";

        public static IEnumerable<string> AllPlayableHeroIdentifiers
        {
            get { return GameConstants.AvailableHeroes.Where(IsHeroPlayable); }
        }

        public static IEnumerable<string> AllPlayableDungeonIdentifiers
        {
            get { return GameConstants.AvailableDungeons.Where(IsDungeonPlayable); }
        }

        public static IEnumerable<string> AllPlayableInitialPotionIdentifiers
        {
            get { return GameConstants.AvailablePotions.Where(IsInitialPotionPlayable); }
        }

        public static IEnumerable<string> AllPlayableBasicPotionIdentifiers
        {
            // Every basic potion passes or fails together, depending only on whether the Forest of
            // Shadows deck is playable.
            get { return GameConstants.AvailableBasicPotions.Where(p => IsDeckPlayable(DeckType.ForestOfShadows)); }
        }

        public static bool IsProductPurchased(string productID)
        {
            // Matches on the product id alone, without looking at its payouts.
            return DLCManager.PurchasedProducts.Any(p => p.definition.id == productID);
        }

        public static bool IsDeckPlayable(DeckType deckType)
        {
            return deckType == DeckType.BaseGame || IsPaidOut(DeckPayoutSubtype, deckType.ToString());
        }

        public static bool IsHeroPlayable(string identifier)
        {
            return GameConstants.CoreGameHeroes.Contains(identifier)
                || (GameConstants.ForestOfShadowsHeroes.Contains(identifier) && IsDeckPlayable(DeckType.ForestOfShadows))
                || IsPaidOut(CardType.Hero.ToString(), identifier);
        }

        public static bool IsDungeonPlayable(string identifier)
        {
            return GameConstants.CoreGameDungeons.Contains(identifier)
                || (GameConstants.ForestOfShadowsDungeons.Contains(identifier) && IsDeckPlayable(DeckType.ForestOfShadows))
                || IsPaidOut(CardType.Dungeon.ToString(), identifier);
        }

        public static bool IsFocusPlayable(string identifier)
        {
            // Once the Forest of Shadows deck is playable, any identifier passes here, not only
            // that deck's.
            return GameConstants.CoreGameFocuses.Contains(identifier) || IsDeckPlayable(DeckType.ForestOfShadows);
        }

        public static bool IsBasicSkillPlayable(string identifier)
        {
            return GameConstants.CoreGameBasicSkills.Contains(identifier) || IsDeckPlayable(DeckType.ForestOfShadows);
        }

        public static bool IsInitialPotionPlayable(string identifier)
        {
            return GameConstants.CoreGamePotions.Contains(identifier) || IsDeckPlayable(DeckType.ForestOfShadows);
        }

        private static bool IsPaidOut(string subtype, string identifier)
        {
            // True only when a purchased product carries a payout whose subtype and data both
            // match; with no purchases it is false.
            return DLCManager.PurchasedProducts.Any(p => p.definition.payouts.Any(x => x.subtype == subtype && x.data == identifier));
        }
    }
}
