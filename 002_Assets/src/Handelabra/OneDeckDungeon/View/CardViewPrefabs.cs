/*
 * Asset that holds one card view prefab per card type and side. CardViewFactory loads it from
 * Resources under the name "CardViewPrefabs" and picks among these slots.
 */
using UnityEngine;
using Rotorz.Extras.Collections;

namespace Handelabra.OneDeckDungeon.View
{
    [CreateAssetMenu]
    public class CardViewPrefabs : ScriptableObject
    {
        public CardView EncounterCardFrontPrefab;

        public CardView EncounterCardBackPrefab;

        public CardView HeroCardPrefab;

        public CardView DungeonCardFrontPrefab;
        public CardView DungeonCardBackPrefab;

        public CardView StairsCardPrefab;

        public CardView LevelCardPrefab;

        public CardView BasicSkillCardPrefab;
    }
}
