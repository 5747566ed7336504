namespace Handelabra.OneDeckDungeon.Engine.Model
{
    using System;

    /// <summary>
    /// Represents a Character <see cref="Level"/> card in the game OneDeckDungeon.
    /// </summary>
    [Serializable]
    public class Level : Card
    {
        #region Fields

        /// <summary>
        /// The <see cref="LevelDefinition"/> of this model.
        /// </summary>
        [NonSerialized]
        private LevelDefinition _levelDefinition;
        #endregion

        #region Properties

        /// <summary>
        /// Gets a location for experience above the maximum levelup requirement.
        /// </summary>
        /// <value>The <see cref="Location"/> of experience above the maximum levelup requirement.</value>
        public Location ExperienceLocation { get; private set; }

        /// <summary>
        /// Gets the number of the <see cref="Level"/>.
        /// </summary>
        /// <value>The <see cref="Level"/> number.</value>
        public int LevelNumber { get; private set; }

        /// <summary>
        /// Gets the <see cref="LevelDefinition"/> of the <see cref="Level"/>.
        /// </summary>
        /// <value>The <see cref="LevelDefinition"/> of the <see cref="Level"/>.</value>
        public LevelDefinition LevelDefinition
        {
            get
            {
                return this._levelDefinition;
            }
        }

        /// <inheritdoc/>
        public override BaseDefinition Definition
        {
            get
            {
                // This returns the same NonSerialized field as LevelDefinition. Both are null
                // after deserialization until Deserialize restores them.
                return this._levelDefinition;
            }
        }

        /// <summary>
        /// Gets the maximum number of <see cref="Item"/>s for one player.
        /// </summary>
        /// <value>The maximum number of <see cref="Item"/>s for one player.</value>
        public int MaximumNumberOfItemsOnePlayer
        {
            get
            {
                // Like the other limit getters, this throws NullReferenceException if the
                // definition has not been restored.
                return this.LevelDefinition.MaximumNumberOfItemsOnePlayer;
            }
        }

        /// <summary>
        /// Gets the maximum number of <see cref="Skill"/>s for one player.
        /// </summary>
        /// <value>The maximum number of <see cref="Skill"/>s for one player.</value>
        public int MaximumNumberOfSkillsOnePlayer
        {
            get
            {
                return this.LevelDefinition.MaximumNumberOfSkillsOnePlayer;
            }
        }

        /// <summary>
        /// Gets the maximum number of <see cref="Item"/>s for two players.
        /// </summary>
        /// <value>The maximum number of <see cref="Item"/>s for two players.</value>
        public int MaximumNumberOfItemsTwoPlayers
        {
            get
            {
                return this.LevelDefinition.MaximumNumberOfItemsTwoPlayers;
            }
        }

        /// <summary>
        /// Gets the maximum number of <see cref="Skill"/>s for two players.
        /// </summary>
        /// <value>The maximum number of <see cref="Skill"/>s for two players.</value>
        public int MaximumNumberOfSkillsTwoPlayers
        {
            get
            {
                return this.LevelDefinition.MaximumNumberOfSkillsTwoPlayers;
            }
        }

        /// <summary>
        /// Gets the number of potions that are gained when this <see cref="Level"/> is reached.
        /// </summary>
        /// <value>The number of potions that are gained when this <see cref="Level"/> is reached.</value>
        public int NumberOfPotionsGained
        {
            get
            {
                return this.LevelDefinition.NumberOfPotionsGained;
            }
        }

        /// <summary>
        /// Gets the number of bonus heroic dice that are gained when this <see cref="Level"/> is reached.
        /// </summary>
        /// <value>The number of bonus heroic dice that are gained when this <see cref="Level"/> is reached.</value>
        public int NumberOfBonusHeroicDice
        {
            get
            {
                return this.LevelDefinition.NumberOfBonusHeroicDice;
            }
        }

        /// <summary>
        /// Gets the amount of experience needed to move to the next level. null if not applicable.
        /// </summary>
        /// <value>The amount of experience needed to move to the next level. null if not applicable.</value>
        public int? ExperienceToLevelUp
        {
            get
            {
                // Null means no further level-up applies at this level.
                return this.LevelDefinition.ExperienceToLevelUp;
            }
        }

        /// <summary>
        /// Gets the amount of experience needed to get a potion token. null if not applicable.
        /// </summary>
        /// <value>The amount of experience needed to get a potion token. null if not applicable.</value>
        public int? ExperienceToGainPotionToken
        {
            get
            {
                return this.LevelDefinition.ExperienceToGainPotionToken;
            }
        }
        #endregion

        #region Constructors

        /// <inheritdoc/>/
        public Level(LevelDefinition levelDefinition)
            : base(CardType.Level, "Level" + levelDefinition.LevelNumber, "Level " + levelDefinition.LevelNumber)
        {
            // The base constructor got "Level" + number as the identifier and "Level " + number as
            // the title, e.g. 3 gives "Level3" and "Level 3".
            this._levelDefinition = levelDefinition;
            // Overwrites the base identifier with the definition's. LevelDefinition builds that
            // identifier the same way, "Level" + number.
            this.Identifier = levelDefinition.Identifier;

            // LevelNumber is serialized and is the only key Deserialize uses to reload the
            // definition.
            this.LevelNumber = levelDefinition.LevelNumber;

            // The experience location is owned by this card, and each Level gets its own.
            this.ExperienceLocation = new Location(LocationType.ExperiencePoints, this);
        }
        #endregion

        #region BaseModel Methods

        /// <inheritdoc/>
        protected override void Deserialize()
        {
            // The definition is NonSerialized, so it is fetched again from the cache by
            // LevelNumber.
            this._levelDefinition = DefinitionCache.GetLevelDefinition(this.LevelNumber);

            // Makes sure a restored card always reports CardType.Level, whatever value was
            // deserialized.
            if (this.CardType != CardType.Level)
            {
                this.CardType = CardType.Level;
            }
        }
        #endregion

        #region ToString

        /// <inheritdoc/>
        public override string ToString()
        {
            // Every value except LevelNumber is read through LevelDefinition, so this throws if
            // the definition is missing.
            return string.Format(
                "[Level: " +
                "LevelDefinition={0}, " +
                "LevelNumber={1}, " +
                "MaximumNumberOfItemsOnePlayer={2}, " +
                "MaximumNumberOfSkillsOnePlayer={3}, " +
                "MaximumNumberOfItemsTwoPlayers={4}, " +
                "MaximumNumberOfSkillsTwoPlayers={5}, " +
                "NumberOfPotionsGained={6}, " +
                "NumberOfBonusHeroicDice={7}, " +
                "ExperienceToLevelUp={8}]",
                this.LevelDefinition,
                this.LevelNumber,
                this.MaximumNumberOfItemsOnePlayer,
                this.MaximumNumberOfSkillsOnePlayer,
                this.MaximumNumberOfItemsTwoPlayers,
                this.MaximumNumberOfSkillsTwoPlayers,
                this.NumberOfPotionsGained,
                this.NumberOfBonusHeroicDice,
                this.ExperienceToLevelUp);
        }
        #endregion
    }
}
