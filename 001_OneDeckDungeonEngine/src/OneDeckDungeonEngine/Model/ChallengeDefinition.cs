namespace Handelabra.OneDeckDungeon.Engine.Model
{
    using Boomlagoon.JSON;

    /// <summary>
    /// The base definition of a challenge--a <see cref="Foe" /> or <see cref="Peril" /> card in the game OneDeckDungeon.
    /// </summary>
    public abstract class ChallengeDefinition : BaseDefinition
    {
        #region Properties

        /// <summary>
        /// Gets the title of the challenge.
        /// </summary>
        /// <value>The title of the challenge.</value>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the amount of experience gained on defeating/overcoming the challenge.
        /// </summary>
        /// <value>The amount of experience gained on defeating/overcoming the challenge.</value>
        public int? ExperiencePoints { get; private set; }

        /// <summary>
        /// Gets the type of challenge.
        /// </summary>
        /// <value>The type of challenge.</value>
        public ChallengeType ChallengeType { get; private set; }
        #endregion

        #region BaseDefinition Virtual Methods

        /// <inheritdoc/>
        public ChallengeDefinition(string filename, string baseObjectName, string identifier, ChallengeType challengeType)
            : base(filename, baseObjectName, identifier, false, true)
        {
            // ChallengeType must be set before loading, because LoadJSON reads it to decide
            // whether experiencePoints is read.
            this.ChallengeType = challengeType;
            this.LoadByIdentifier(identifier);
        }

        /// <inheritdoc/>
        public ChallengeDefinition(JSONObject jsonObject, string identifier, ChallengeType challengeType)
            : base(jsonObject, identifier, false)
        {
            // Same ordering as the other constructor: the type first, then LoadJSON, which depends
            // on it.
            this.ChallengeType = challengeType;
            this.LoadJSON(jsonObject);
        }

        /// <inheritdoc/>
        public override void LoadJSON(JSONObject jsonObject)
        {
            this.Title = this.GetString(jsonObject, "title");

            // We do not care if this returns null, which might happen for an environment challenge.
            if (this.ChallengeType == ChallengeType.Foe || this.ChallengeType == ChallengeType.Peril)
            {
                // For Foe and Peril the value is unwrapped with .Value, so a null from GetInteger
                // throws here. Other types leave ExperiencePoints null.
                this.ExperiencePoints = this.GetInteger(jsonObject, "experiencePoints").Value;
            }
        }
        #endregion
    }
}
