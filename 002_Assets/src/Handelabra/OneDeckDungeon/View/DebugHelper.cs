/*
 * Supplies developer debug settings to the game. In Awake it picks the first configured settings
 * entry whose UserName matches the current machine user. Every getter falls back to a default when
 * no entry matched. The fixed-die getters walk through per-die-type value lists, moving a shared
 * static index forward on each read.
 */
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class DebugHelper : MonoBehaviour
    {
        /// <summary>
        /// These indices are static, so their position is shared by all instances and persists
        /// between reads. Nothing here resets them.
        /// </summary>
        static int _strengthIndex = 0;

        static int _agilityIndex = 0;

        static int _magicIndex = 0;

        static int _heroicIndex = 0;

        static int _poisonIndex = 0;

        public DebugSettings[] Settings;

        /// <summary>
        /// Null when no settings entry matches the current user; all getters below check for that.
        /// </summary>
        private DebugSettings _setting;

        public bool ContinueGame
        {
            get => _setting == null ? false : _setting.ContinueGame;
        }

        public string ContinueFile
        {
            get => _setting == null ? null : _setting.ContinueFile;
        }

        public bool EnableHints
        {
            get => _setting == null ? false : _setting.EnableHints;
        }

        public bool ResetHints
        {
            get => _setting == null ? false : _setting.ResetHints;
        }

        /// <summary>
        /// Set in Awake, so it is only valid after this component has awoken. A later instance
        /// waking replaces it.
        /// </summary>
        public static DebugHelper Instance { get; private set; }

        public int? RandomSeed
        {
            // A seed of 0 in the settings means "no fixed seed" and is turned into null.
            get => _setting == null || _setting.RandomSeed == 0 ? (int?)null : _setting.RandomSeed;
        }

        public string Dungeon
        {
            get => _setting == null ? null : _setting.Dungeon;
        }

        public DeckType[] DeckTypes
        {
            // Both an unset and an empty array come back as null, so callers only need one check.
            get => _setting != null && _setting.DeckTypes != null && _setting.DeckTypes.Length > 0 ? _setting.DeckTypes : null;
        }

        public string[] Potions
        {
            get => _setting == null ? null : _setting.Potions;
        }

        public string[] Heroes
        {
            get => _setting == null ? null : _setting.Heroes;
        }

        public string[] InitialEncounters
        {
            get => _setting == null ? null : _setting.InitialEncounters;
        }

        public string[] InitialItems
        {
            get => _setting == null ? null : _setting.InitialItems;
        }

        public string[] InitialSkills
        {
            get => _setting == null ? null : _setting.InitialSkills;
        }

        public string[] InitialPotions
        {
            get => _setting == null ? null : _setting.InitialPotions;
        }

        public Difficulty Difficulty
        {
            get => _setting == null ? Difficulty.Standard : _setting.Difficulty;
        }

        public int[] InitialDamage
        {
            get => _setting == null ? null : _setting.InitialDamage;
        }

        public int[] InitialPoison
        {
            get => _setting == null ? null : _setting.InitialPoison;
        }

        /// <summary>
        /// Level, floor and discard count default to 1 when no settings entry matched.
        /// </summary>
        public int InitialLevel
        {
            get => _setting == null ? 1 : _setting.InitialLevel;
        }

        public int InitialFloor
        {
            get => _setting == null ? 1 : _setting.InitialFloor;
        }

        public int DiscardExtraCards
        {
            get => _setting == null ? 1 : _setting.DiscardExtraCards;
        }

        public bool EnableProgression
        {
            get => _setting == null ? false : _setting.EnableProgression;
        }

        public string[] ChecklistIdentifiers
        {
            get => _setting == null ? null : _setting.ChecklistIdentifiers;
        }

        public string[] EarnedTalents
        {
            get => _setting == null ? null : _setting.EarnedTalents;
        }

        public string FocusIdentifier
        {
            get => _setting == null ? null : _setting.FocusIdentifier;
        }

        public string BasicSkill
        {
            get => _setting == null ? null : _setting.BasicSkill;
        }

        public bool FixDice
        {
            get => _setting == null ? false : _setting.FixDice;
        }

        /// <summary>
        /// Each call reads the matching Fixed*Die property and so advances that die type's index. A
        /// die type not listed in the switch returns 0.
        /// </summary>
        public int GetFixedDie(DieType type)
        {
            var FixedDice = 0;
            switch (type)
            {
                case DieType.Agility:
                    FixedDice = FixedAgilityDie;
                    break;
                case DieType.Heroic:
                    FixedDice = FixedHeroicDie;
                    break;
                case DieType.Magic:
                    FixedDice = FixedMagicDie;
                    break;
                case DieType.Strength:
                    FixedDice = FixedStrengthDie;
                    break;
                case DieType.Poison:
                    FixedDice = FixedPoisonDie;
                    break;
            }
            return FixedDice;
        }

        /// <summary>
        /// Each read returns the current entry and then steps forward, staying on the last one. For
        /// the values {6, 3}, reads give 6, 3, 3, 3. An empty list returns 0 without touching the
        /// index. The other fixed-die properties follow the same pattern with their own index.
        /// </summary>
        public int FixedStrengthDie
        {
            get
            {
                // 0 is what every fixed-die getter returns when there is no value to use.
                int fixedStrengthDice = 0;
                if (_setting == null)
                {
                    fixedStrengthDice = 0;
                }
                else if (_setting.FixedStrengthDice.Length > 0)
                {
                    fixedStrengthDice = _setting.FixedStrengthDice[_strengthIndex];
                    if (_strengthIndex < _setting.FixedStrengthDice.Length - 1)
                    {
                        _strengthIndex++;
                    }
                }
                return fixedStrengthDice;
            }
        }

        public int FixedAgilityDie
        {
            get
            {
                int fixedAgilityDice = 0;
                if (_setting == null)
                {
                    fixedAgilityDice = 0;
                }
                else if (_setting.FixedAgilityDice.Length > 0)
                {
                    fixedAgilityDice = _setting.FixedAgilityDice[_agilityIndex];
                    if (_agilityIndex < _setting.FixedAgilityDice.Length - 1)
                    {
                        _agilityIndex++;
                    }
                }
                return fixedAgilityDice;
            }
        }

        public int FixedMagicDie
        {
            get
            {
                int fixedMagicDice = 0;
                if (_setting == null)
                {
                    fixedMagicDice = 0;
                }
                else if (_setting.FixedMagicDice.Length > 0)
                {
                    fixedMagicDice = _setting.FixedMagicDice[_magicIndex];
                    if (_magicIndex < _setting.FixedMagicDice.Length - 1)
                    {
                        _magicIndex++;
                    }
                }
                return fixedMagicDice;
            }
        }

        public int FixedHeroicDie
        {
            get
            {
                int fixedHeroicDice = 0;
                if (_setting == null)
                {
                    fixedHeroicDice = 0;
                }
                else if (_setting.FixedHeroicDice.Length > 0)
                {
                    fixedHeroicDice = _setting.FixedHeroicDice[_heroicIndex];
                    if (_heroicIndex < _setting.FixedHeroicDice.Length - 1)
                    {
                        _heroicIndex++;
                    }
                }
                return fixedHeroicDice;
            }
        }

        public int FixedPoisonDie
        {
            get
            {
                int fixedPoisonDice = 0;
                if (_setting == null)
                {
                    fixedPoisonDice = 0;
                }
                else if (_setting.FixedPoisonDice.Length > 0)
                {
                    fixedPoisonDice = _setting.FixedPoisonDice[_poisonIndex];
                    if (_poisonIndex < _setting.FixedPoisonDice.Length - 1)
                    {
                        _poisonIndex++;
                    }
                }
                return fixedPoisonDice;
            }
        }

        public string[] InitialExperienceCards
        {
            get => _setting == null ? null : _setting.InitialExperienceCards;
        }

        /// <summary>
        /// Compares against System.Environment.UserName, so each developer machine picks its own
        /// settings entry. A null Settings array leaves _setting null.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            _setting = Settings?.FirstOrDefault(s => s.UserName == System.Environment.UserName);
        }
    }
}
