/*
 * Builds card views. The prefab asset is loaded from Resources the first time it is needed and
 * kept in a static field. A prefab is chosen from the requested side and the card's type, then
 * instantiated under the parent, activated, configured and named. Hero, stairs, level and
 * basic-skill cards use one prefab for both sides and differ only in the frontSide flag passed to
 * Configure. When no prefab matches, a warning is logged and null is returned.
 */
using System;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public static class CardViewFactory
    {
        public enum CardViewType
        {
            FullCardFront,

            FullCardBack
        }

        /// <summary>
        /// Static cache that is shared by every call; if it is assigned beforehand, the Resources
        /// load is skipped.
        /// </summary>
        public static CardViewPrefabs CardViewPrefabs;

        public static CardView CreateCardView(CardController cardController, CardViewType type, Transform parent)
        {
            if (CardViewPrefabs == null)
            {
                CardViewPrefabs = Resources.Load<CardViewPrefabs>("CardViewPrefabs");
            }
            
            CardView prefab = null;
            
            bool frontSide = true;
            switch (type)
            {
                case CardViewType.FullCardFront:
                    frontSide = true;
                    // A card type that is not listed here leaves prefab null, which ends in the
                    // warning and a null result.
                    switch (cardController.CardType)
                    {
                        case CardType.Dungeon:
                            prefab = CardViewPrefabs.DungeonCardFrontPrefab;
                            break;
                        case CardType.Encounter:
                            prefab = CardViewPrefabs.EncounterCardFrontPrefab;
                            break;
                        case CardType.Hero:
                            prefab = CardViewPrefabs.HeroCardPrefab;
                            break;
                        case CardType.Stairs:
                            prefab = CardViewPrefabs.StairsCardPrefab;
                            break;
                        case CardType.Level:
                            prefab = CardViewPrefabs.LevelCardPrefab;
                            break;
                        case CardType.BasicSkill:
                            prefab = CardViewPrefabs.BasicSkillCardPrefab;
                            break;
                    }
                    break;
                case CardViewType.FullCardBack:
                    frontSide = false;
                    switch (cardController.CardType)
                    {
                        case CardType.Dungeon:
                            prefab = CardViewPrefabs.DungeonCardBackPrefab;
                            break;
                        case CardType.Encounter:
                            prefab = CardViewPrefabs.EncounterCardBackPrefab;
                            break;
                        case CardType.Hero:
                            // Same prefab as the front; the back is expressed only through
                            // frontSide being false.
                            prefab = CardViewPrefabs.HeroCardPrefab;
                            break;
                        case CardType.Stairs:
                            prefab = CardViewPrefabs.StairsCardPrefab;
                            break;
                        case CardType.Level:
                            prefab = CardViewPrefabs.LevelCardPrefab;
                            break;
                        case CardType.BasicSkill:
                            prefab = CardViewPrefabs.BasicSkillCardPrefab;
                            break;
                    }
                    break;
            }
            
            //if there is no prefab, then return no view
            if (prefab != null)
            {
                CardView result = UnityEngine.Object.Instantiate(prefab, parent);

                result.gameObject.SetActive(true);

                if (cardController != null)
                {
                    result.Configure(cardController, frontSide);
                    // The name reads, for example, "CardView <Identifier> FullCardBack", built
                    // from the card identifier and the view type.
                    result.name = string.Format("CardView {0} {1}", cardController.Identifier, type.ToString());
                }

                return result;
            }

            // Reached for an unlisted card type or an empty prefab slot in the asset.
            Debug.LogWarning("Prefab for card view is null!");

            return null;
        }
    }
}
