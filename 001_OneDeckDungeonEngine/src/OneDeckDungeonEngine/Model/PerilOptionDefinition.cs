namespace Handelabra.OneDeckDungeon.Engine.Model
{
    using Boomlagoon.JSON;

    /// <summary>
    /// Represents the definition of a PerilOption model in the game OneDeckDungeon.
    /// </summary>
    public class PerilOptionDefinition : BaseDefinition
    {
        /// <summary>
        /// Gets the title of the option.
        /// </summary>
        /// <value>The title of the option.</value>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the cost in <see cref="Time"/> of this optoin.
        /// </summary>
        /// <value>The cost time.</value>
        public int? CostTime { get; private set; }

        /// <summary>
        /// Gets the <see cref="ChallengeBoxDefinition"/> for the <see cref="BaseModel"/>'s owner peril.
        /// </summary>
        /// <value>The challenge box definition.</value>
        public ChallengeBoxDefinition ChallengeBoxDefinition { get; private set; }

        /// <summary>
        /// Gets the type of loot gained for this option. Null if nothing is gained.
        /// </summary>
        /// <value>The <see cref="LootType"/> of the loot, or null if none.</value>
        public LootType? LootType { get; private set; }

        /// <inheritdoc/>/
        public PerilOptionDefinition(JSONObject jsonObject)
            : base(jsonObject)
        {
        }

        /// <summary>
        /// Loads the parameters of the model from a <see cref="JSONObject"/>.
        /// </summary>
        /// <param name="jsonObject">The <see cref="JSONObject"/> containing the parameters. Should contain all required properties for this model type.</param>
        public override void LoadJSON(JSONObject jsonObject)
        {
            this.Title = this.GetString(jsonObject, "title");

            // By default, a PerilOption adds no time
            this.CostTime = this.GetInteger(jsonObject, "costTime", true, 0);

            // false marks challengeBox as not optional. IsMultiBox is forced on right after
            // parsing, so every peril option box carries it whatever the JSON says; a null result
            // here would throw.
            this.ChallengeBoxDefinition = this.GetPerilChallengeBoxDefinition(jsonObject, "challengeBox", false);
            this.ChallengeBoxDefinition.IsMultiBox = true;

            // true marks lootType as optional. When it is absent, LootType is null, meaning the
            // option gains nothing.
            this.LootType = this.GetLootType(jsonObject, "lootType", true);
        }

        #region ToString

        /// <inheritdoc/>
        public override string ToString()
        {
            return string.Format(
                "[PerilOptionDefinition: " +
                "Title={0}, " +
                "CostTime={1}, " +
                "ChallengeBoxDefinition={2}]",
                this.Title,
                this.CostTime,
                this.ChallengeBoxDefinition);
        }

        #endregion
    }
}
