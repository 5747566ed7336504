/*
 * Asset of values for setting up a test game: player name, a saved game to continue, hints, random
 * seed, dungeon, heroes and decks, potions, starting cards, difficulty, starting damage and
 * poison, progression unlocks, fixed dice results, and the starting level and floor.
 */
using Handelabra.OneDeckDungeon.Engine;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    [CreateAssetMenu]
    public class DebugSettings : ScriptableObject
    {
        public string UserName;

        public bool ContinueGame;

        public string ContinueFile;

        public bool EnableHints;

        public bool ResetHints;

        public int RandomSeed;

        public string Dungeon;

        public string[] Heroes;

        public DeckType[] DeckTypes;

        public string[] Potions;

        public string[] InitialEncounters;
        public string[] InitialItems;
        public string[] InitialSkills;
        public string[] InitialPotions;
        
        public Difficulty Difficulty;

        public int[] InitialDamage;
        public int[] InitialPoison;

        public int DiscardExtraCards;

        public bool EnableProgression;
        public string[] ChecklistIdentifiers;

        public string[] EarnedTalents;
        public string FocusIdentifier;

        public string BasicSkill;

        public bool FixDice;
        public int[] FixedStrengthDice;
        public int[] FixedAgilityDice;
        public int[] FixedMagicDice;
        public int[] FixedHeroicDice;
        public int[] FixedPoisonDice;

        public string[] InitialExperienceCards;

        /// <summary>
        /// Level and floor default to 1 in a newly created asset; other numbers default to 0.
        /// </summary>
        public int InitialLevel = 1;

        public int InitialFloor = 1;
    }
}
