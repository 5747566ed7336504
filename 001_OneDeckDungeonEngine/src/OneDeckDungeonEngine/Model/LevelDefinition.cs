namespace Handelabra.OneDeckDungeon.Engine.Model
{
    using Boomlagoon.JSON;

    /// <summary>
    /// Defines a character <see cref="Level"/> in the game OneDeckDungeon.
    /// </summary>
    public class LevelDefinition : BaseDefinition
    {
        #region Properties

        /// <summary>
        /// Gets the number of the level.
        /// </summary>
        /// <value>The number of the level.</value>
        public int LevelNumber { get; private set; }

        /// <summary>
        /// Gets the maximum number of <see cref="Item"/>s for one player.
        /// </summary>
        /// <value>The maximum number of <see cref="Item"/>s for one player.</value>
        public int MaximumNumberOfItemsOnePlayer { get; private set; }

        /// <summary>
        /// Gets the maximum number of <see cref="Skill"/>s for one player.
        /// </summary>
        /// <value>The maximum number of <see cref="Skill"/>s for one player.</value>
        public int MaximumNumberOfSkillsOnePlayer { get; private set; }

        /// <summary>
        /// Gets the maximum number of <see cref="Item"/>s for two players.
        /// </summary>
        /// <value>The maximum number of <see cref="Item"/>s for two players.</value>
        public int MaximumNumberOfItemsTwoPlayers { get; private set; }

        /// <summary>
        /// Gets the maximum number of <see cref="Skill"/>s for two players.
        /// </summary>
        /// <value>The maximum number of <see cref="Skill"/>s for two players.</value>
        public int MaximumNumberOfSkillsTwoPlayers { get; private set; }

        /// <summary>
        /// Gets the number of potions that are gained when this <see cref="Level"/> is reached.
        /// </summary>
        /// <value>The number of potions that are gained when this <see cref="Level"/> is reached.</value>
        public int NumberOfPotionsGained { get; private set; }

        /// <summary>
        /// Gets the number of bonus heroic dice that are gained when this <see cref="Level"/> is reached.
        /// </summary>
        /// <value>The number of bonus heroic dice that are gained when this <see cref="Level"/> is reached.</value>
        public int NumberOfBonusHeroicDice { get; private set; }

        /// <summary>
        /// Gets the amount of experience needed to move to the next level. null if not applicable.
        /// </summary>
        /// <value>The amount of experience needed to move to the next level. null if not applicable.</value>
        public int? ExperienceToLevelUp { get; private set; }

        /// <summary>
        /// Gets the amount of experience needed to get a potion token. null if not applicable.
        /// </summary>
        /// <value>The amount of experience needed to get a potion token. null if not applicable.</value>
        public int? ExperienceToGainPotionToken { get; private set; }
        #endregion

        /// <inheritdoc/>/
        public LevelDefinition(int levelNumber)
            : base("LevelList", "levels", "Level" + levelNumber, true, true) // levels always exist in both data sets
        {
        }

        /// <summary>
        /// Loads the parameters of the model from a <see cref="JSONObject"/>.
        /// </summary>
        /// <param name="jsonObject">The <see cref="JSONObject"/> containing the parameters. Should contain all required properties for this model type.</param>
        public override void LoadJSON(JSONObject jsonObject)
        {
            // LevelNumber is read from the JSON, not from the constructor argument.
            // Level.Deserialize reloads by this number, so the JSON value must match the "Level" +
            // number identifier.
            this.LevelNumber = this.GetInteger(jsonObject, "levelNumber").Value;

            // Required fields are unwrapped with .Value, so if GetInteger returns null for a
            // missing key, this throws InvalidOperationException.
            this.MaximumNumberOfItemsOnePlayer = this.GetInteger(jsonObject, "numberOfItems1P").Value;
            this.MaximumNumberOfSkillsOnePlayer = this.GetInteger(jsonObject, "numberOfSkills1P").Value;

            // Limits for one and two players are stored separately; the caller picks which pair
            // applies.
            this.MaximumNumberOfItemsTwoPlayers = this.GetInteger(jsonObject, "numberOfItems2P").Value;
            this.MaximumNumberOfSkillsTwoPlayers = this.GetInteger(jsonObject, "numberOfSkills2P").Value;

            this.NumberOfPotionsGained = this.GetInteger(jsonObject, "potionsGained").Value;
            this.NumberOfBonusHeroicDice = this.GetInteger(jsonObject, "bonusDice").Value;

            // The true argument marks these two as optional. They stay null when absent, which the
            // getters report as "not applicable".
            this.ExperienceToLevelUp = this.GetInteger(jsonObject, "experienceToLevelUp", true);
            this.ExperienceToGainPotionToken = this.GetInteger(jsonObject, "experienceToGainPotionToken", true);
        }

        #region ToString
        /// <inheritdoc/>
        public override string ToString()
        {
            return string.Format(
                "[LevelDefinition: " +
                "LevelNumber={0}, " +
                "MaximumNumberOfItemsOnePlayer={1}, " +
                "MaximumNumberOfSkillsOnePlayer={2}, " +
                "MaximumNumberOfItemsTwoPlayers={3}, " +
                "MaximumNumberOfSkillsTwoPlayers={4}, " +
                "NumberOfPotionsGained={5}, " +
                "NumberOfBonusHeroicDice={6}, " +
                "ExperienceToLevelUp={7}]",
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
