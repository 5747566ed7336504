namespace Handelabra.OneDeckDungeon.Engine.Model
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Caches <see cref="BaseDefinition"/> objects to prevent repetitive file reading.
    /// </summary>
    public class DefinitionCache
    {
        #region Fields

        /// <summary>
        /// The distinct card cache collection.
        /// </summary>
        private static Dictionary<CardType, Dictionary<string, BaseDefinition>> _cardCache = new Dictionary<CardType, Dictionary<string, BaseDefinition>>();

        /// <summary>
        /// The distinct effect cache collection.
        /// </summary>
        private static Dictionary<string, EffectDefinition> _effectCache = new Dictionary<string, EffectDefinition>();

        /// <summary>
        /// The distinct challenge cache collection.
        /// </summary>
        private static Dictionary<ChallengeType, Dictionary<string, ChallengeDefinition>> _challengeCache = new Dictionary<ChallengeType, Dictionary<string, ChallengeDefinition>>();

        /// <summary>
        /// The level cache collection.
        /// </summary>
        private static Dictionary<int, LevelDefinition> _levelCache = new Dictionary<int, LevelDefinition>();

        /// <summary>
        /// The skill cache collection.
        /// </summary>
        private static Dictionary<string, SkillDefinition> _skillCache = new Dictionary<string, SkillDefinition>();

        /// <summary>
        /// The potion cache collection.
        /// </summary>
        private static Dictionary<string, PotionDefinition> _potionCache = new Dictionary<string, PotionDefinition>();

        /// <summary>
        /// The checklist cache.
        /// </summary>
        private static Dictionary<string, ChecklistDefinition> _checklistCache = new Dictionary<string, ChecklistDefinition>();
        #endregion

        #region Static Methods

        /// <summary>
        /// Gets a representation of the <see cref="DungeonCardDefinition"/> for the given identifier.
        /// </summary>
        /// <param name="identifier">A unique identifier for the <see cref="DungeonCardDefinition"/>.</param>
        /// <returns>A <see cref="DungeonCardDefinition"/> if it was found, null otherwise.</returns>
        public static DungeonCardDefinition GetDungeonCardDefinition(string identifier)
        {
            // All caches are static and shared by the whole process. Entries are never evicted, so
            // a definition loaded once is returned for every later call.
            DungeonCardDefinition def = null;

            // GetSubcache creates the Dungeon sub-dictionary on first use, so it is never null
            // here.
            Dictionary<string, BaseDefinition> subCache = GetSubcache(CardType.Dungeon);

            // The identifier is used as a dictionary key, so a null identifier throws
            // ArgumentNullException.
            if (subCache.ContainsKey(identifier))
            {
                // `as` yields null rather than throwing if an entry of another definition type
                // sits under this key.
                def = subCache[identifier] as DungeonCardDefinition;
            }
            else
            {
                // The constructor loads the data itself. A failed lookup shows up as
                // WasDefinitionFound being false.
                DungeonCardDefinition cachedDef = new DungeonCardDefinition(identifier);
                if (cachedDef != null && cachedDef.WasDefinitionFound)
                {
                    def = cachedDef;
                    // Only found definitions are stored. A missing identifier is loaded again on
                    // every call and returns null each time.
                    subCache[identifier] = def; // do not cache failures
                }
            }

            return def;
        }

        /// <summary>
        /// Gets a representation of the <see cref="ChecklistDefinition"/> for the given identifier.
        /// </summary>
        /// <param name="identifier">A unique identifier for the <see cref="ChecklistDefinition"/>.</param>
        /// <returns>A <see cref="ChecklistDefinition"/> if it was found, null otherwise.</returns>
        public static ChecklistDefinition GetChecklistDefinition(string identifier)
        {
            ChecklistDefinition def = null;

            if (_checklistCache.ContainsKey(identifier))
            {
                def = _checklistCache[identifier];
            }
            else
            {
                // Checklists have their own flat cache, not split by card type.
                var cachedDef = new ChecklistDefinition(identifier);
                if (cachedDef.WasDefinitionFound)
                {
                    def = cachedDef;
                    // As with cards, a failed lookup is not cached and is retried on the next
                    // call.
                    _checklistCache[identifier] = def; // do not cache failures
                }
            }

            return def;
        }

        /// <summary>
        /// Gets a representation of the <see cref="EncounterCardDefinition"/> for the given identifier.
        /// </summary>
        /// <param name="identifier">A unique identifier for the <see cref="EncounterCardDefinition"/>.</param>
        /// <returns>An <see cref="EncounterCardDefinition"/> if it was found, null otherwise.</returns>
        public static EncounterCardDefinition GetEncounterCardDefinition(string identifier)
        {
            EncounterCardDefinition def = null;

            // Encounter cards share _cardCache with dungeon and hero cards but use a separate
            // sub-dictionary, so equal identifiers across card types do not collide.
            Dictionary<string, BaseDefinition> subCache = GetSubcache(CardType.Encounter);

            if (subCache.ContainsKey(identifier))
            {
                def = subCache[identifier] as EncounterCardDefinition;
            }
            else
            {
                EncounterCardDefinition cachedDef = new EncounterCardDefinition(identifier);
                if (cachedDef != null && cachedDef.WasDefinitionFound)
                {
                    def = cachedDef;
                    subCache[identifier] = def; // do not cache failures
                }
            }

            return def;
        }

        /// <summary>
        /// Gets a representation of the <see cref="HeroCardDefinition"/> for the given identifier.
        /// </summary>
        /// <param name="identifier">A unique identifier for the <see cref="HeroCardDefinition"/>.</param>
        /// <returns>A <see cref="HeroCardDefinition"/> if it was found, null otherwise.</returns>
        public static HeroCardDefinition GetHeroCardDefinition(string identifier)
        {
            HeroCardDefinition def = null;

            // Hero cards get their own sub-dictionary in _cardCache.
            Dictionary<string, BaseDefinition> subCache = GetSubcache(CardType.Hero);

            if (subCache.ContainsKey(identifier))
            {
                def = subCache[identifier] as HeroCardDefinition;
            }
            else
            {
                HeroCardDefinition cachedDef = new HeroCardDefinition(identifier);
                if (cachedDef != null && cachedDef.WasDefinitionFound)
                {
                    def = cachedDef;
                    subCache[identifier] = def; // do not cache failures
                }
            }

            return def;
        }

        /// <summary>
        /// Gets a representation of the <see cref="EffectDefinition"/> for the given identifier.
        /// </summary>
        /// <param name="identifier">A unique identifier for the <see cref="EffectDefinition"/>.</param>
        /// <param name="failIfNotFound">Value indicating whether to throw an exception if the <see cref="EffectDefinition"/> is not found--useful for finding failure points in the code.</param>
        /// <returns>An <see cref="EffectDefinition"/> if it was found, null otherwise.</returns>
        public static EffectDefinition GetEffectDefinition(string identifier, bool failIfNotFound = true)
        {
            EffectDefinition def = null;

            if (_effectCache.ContainsKey(identifier))
            {
                def = _effectCache[identifier];
            }
            else
            {
                // Effects are read from the "effects" object of the EffectList data.
                // failIfNotFound is passed to the constructor and is also checked below.
                EffectDefinition cachedDef = new EffectDefinition("EffectList", "effects", identifier, failIfNotFound);
                if (cachedDef.WasDefinitionFound)
                {
                    def = cachedDef;
                    _effectCache[identifier] = def; // do not cache failures
                }
                else if (failIfNotFound)
                {
                    // Reached only on a failed lookup with failIfNotFound true. With false, null
                    // is returned and nothing is cached.
                    throw new Exception("GetEffectDefinition could not find identifier: " + identifier);
                }
            }

            return def;
        }

        /// <summary>
        /// Gets a representation of the <see cref="FoeDefinition"/> for the given identifier.
        /// </summary>
        /// <param name="identifier">A unique identifier for the <see cref="FoeDefinition"/>.</param>
        /// <returns>A <see cref="FoeDefinition"/> if it was found, null otherwise.</returns>
        public static FoeDefinition GetFoeDefinition(string identifier)
        {
            FoeDefinition def = null;

            Dictionary<string, ChallengeDefinition> subCache = GetSubcache(ChallengeType.Foe);

            if (subCache.ContainsKey(identifier))
            {
                def = subCache[identifier] as FoeDefinition;
            }
            else
            {
                // WasDefinitionFound is not checked here, so whatever the constructor builds is
                // cached. Later calls return that same object.
                FoeDefinition cachedDef = new FoeDefinition(identifier);
                if (cachedDef != null)
                {
                    def = cachedDef;
                    subCache[identifier] = def;
                }
            }

            return def;
        }

        /// <summary>
        /// Gets a representation of the <see cref="PerilDefinition"/> for the given identifier.
        /// </summary>
        /// <param name="identifier">A unique identifier for the <see cref="PerilDefinition"/>.</param>
        /// <returns>A <see cref="PerilDefinition"/> if it was found, null otherwise.</returns>
        public static PerilDefinition GetPerilDefinition(string identifier)
        {
            PerilDefinition def = null;

            Dictionary<string, ChallengeDefinition> subCache = GetSubcache(ChallengeType.Peril);

            if (subCache.ContainsKey(identifier))
            {
                def = subCache[identifier] as PerilDefinition;
            }
            else
            {
                // As with foes, every constructed definition is cached without checking
                // WasDefinitionFound.
                PerilDefinition cachedDef = new PerilDefinition(identifier);
                if (cachedDef != null)
                {
                    def = cachedDef;
                    subCache[identifier] = def;
                }
            }

            return def;
        }

        /// <summary>
        /// Gets a representation of the <see cref="LevelDefinition"/> for the given identifier.
        /// </summary>
        /// <param name="levelNumber">A unique identifier for the <see cref="LevelDefinition"/>.</param>
        /// <returns>A <see cref="LevelDefinition"/> if it was found, null otherwise.</returns>
        public static LevelDefinition GetLevelDefinition(int levelNumber)
        {
            LevelDefinition def = null;

            // Keyed by level number, not a string. The definition itself is loaded under the
            // identifier "Level" + number, e.g. 2 gives "Level2".
            if (_levelCache.ContainsKey(levelNumber))
            {
                def = _levelCache[levelNumber];
            }
            else
            {
                // Every constructed level definition is cached, found or not.
                LevelDefinition cachedDef = new LevelDefinition(levelNumber);
                if (cachedDef != null)
                {
                    def = cachedDef;
                    _levelCache[levelNumber] = def;
                }
            }

            return def;
        }

        /// <summary>
        /// Gets a representation of the <see cref="SkillDefinition"/> for the given identifier.
        /// </summary>
        /// <param name="identifier">A unique identifier for the <see cref="SkillDefinition"/>.</param>
        /// <returns>A <see cref="SkillDefinition"/> if it was found, null otherwise.</returns>
        public static SkillDefinition GetSkillDefinition(string identifier)
        {
            SkillDefinition def = null;

            if (_skillCache.ContainsKey(identifier))
            {
                def = _skillCache[identifier];
            }
            else
            {
                // Every constructed skill definition is cached, found or not.
                SkillDefinition cachedDef = new SkillDefinition(identifier);
                if (cachedDef != null)
                {
                    def = cachedDef;
                    _skillCache[identifier] = def;
                }
            }

            return def;
        }


        /// <summary>
        /// Gets a representation of the <see cref="PotionDefinition"/> for the given identifier.
        /// </summary>
        /// <param name="identifier">A unique identifier for the <see cref="PotionDefinition"/>.</param>
        /// <returns>A <see cref="PotionDefinition"/> if it was found, null otherwise.</returns>
        public static PotionDefinition GetPotionDefinition(string identifier)
        {
            PotionDefinition def = null;

            if (_potionCache.ContainsKey(identifier))
            {
                def = _potionCache[identifier];
            }
            else
            {
                // Every constructed potion definition is cached, found or not.
                PotionDefinition cachedDef = new PotionDefinition(identifier);
                if (cachedDef != null)
                {
                    def = cachedDef;
                    _potionCache[identifier] = def;
                }
            }

            return def;
        }

        /// <summary>
        /// Gets a representation of the <see cref="BossDefinition"/> for the given identifier.
        /// </summary>
        /// <param name="dungeonIdentifier">A unique identifier for the parent <see cref="DungeonCard"/>.</param>
        /// <param name="bossIdentifier">A unique identifier for the <see cref="BossDefinition"/>.</param>
        /// <returns>A <see cref="BossDefinition"/> if it was found, null otherwise.</returns>
        public static BossDefinition GetBossDefinition(string dungeonIdentifier, string bossIdentifier)
        {
            BossDefinition def = null;

            Dictionary<string, ChallengeDefinition> subCache = GetSubcache(ChallengeType.Peril);

            if (subCache.ContainsKey(bossIdentifier))
            {
                def = subCache[bossIdentifier] as BossDefinition;
            }
            else
            {
                // On a miss, the boss is taken from its dungeon card definition, which is cached
                // separately. It is cached and returned only when that dungeon's boss has this
                // identifier; otherwise the result is null and nothing is stored.
                DungeonCardDefinition dungeonDef = GetDungeonCardDefinition(dungeonIdentifier);
                if (dungeonDef != null && dungeonDef.BossDefinition.Identifier == bossIdentifier)
                {
                    def = dungeonDef.BossDefinition;
                    subCache[bossIdentifier] = def;
                }
            }

            return def;
        }

        /// <summary>
        /// Gets the cached sub-collection of <see cref="BaseDefinition"/>s by card type.
        /// </summary>
        /// <param name="cardType">The type of card.</param>
        /// <returns>A sub-collection of cached <see cref="BaseDefinition"/>s.</returns>
        private static Dictionary<string, BaseDefinition> GetSubcache(CardType cardType)
        {
            Dictionary<string, BaseDefinition> subCache;
            // The empty sub-dictionary is stored on first request, so callers can add entries to
            // it directly.
            if (_cardCache.ContainsKey(cardType))
            {
                subCache = _cardCache[cardType];
            }
            else
            {
                subCache = new Dictionary<string, BaseDefinition>();
                _cardCache[cardType] = subCache;
            }

            return subCache;
        }

        /// <summary>
        /// Gets the cached sub-collection of <see cref="BaseDefinition"/>s by card type.
        /// </summary>
        /// <param name="challengeType">Type of challenge.</param>
        /// <returns>A sub-collection of cached <see cref="BaseDefinition"/>s.</returns>
        private static Dictionary<string, ChallengeDefinition> GetSubcache(ChallengeType challengeType)
        {
            Dictionary<string, ChallengeDefinition> subCache = null;
            // Same lazy creation as the card version: the new sub-dictionary is stored before it
            // is returned.
            if (_challengeCache.ContainsKey(challengeType))
            {
                subCache = _challengeCache[challengeType];
            }
            else
            {
                subCache = new Dictionary<string, ChallengeDefinition>();
                _challengeCache[challengeType] = subCache;
            }

            return subCache;
        }
        #endregion
    }
}
