namespace Handelabra.OneDeckDungeon.Engine.Model
{
    using System;

    /// <summary>
    /// Represents an option to deal with a <see cref="Peril"/> in the game OneDeckDungeon.
    /// </summary>
    [Serializable]
    public class PerilOption : BaseModel
    {
        #region Fields

        /// <summary>
        /// The <see cref="PerilOptionDefinition"/> of this model.
        /// </summary>
        [NonSerialized]
        private PerilOptionDefinition _perilOptionDefinition;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="Peril"/> this <see cref="PerilOption"/> belongs to.
        /// </summary>
        /// <value>The owner peril.</value>
        public Peril OwnerPeril { get; private set; }

        /// <summary>
        /// Gets the <see cref="ChallengeBox"/> for this <see cref="PerilOption"/>.
        /// </summary>
        /// <value>The <see cref="ChallengeBox"/> for the <see cref="PerilOption"/>s owner <see cref="Peril"/>.</value>
        public ChallengeBox ChallengeBox { get; private set; }

        /// <summary>
        /// Gets the type of loot gained for this option. Null if nothing is gained.
        /// </summary>
        /// <value>The <see cref="LootType"/> of the loot, or null if none.</value>
        public LootType? LootType
        {
            get
            {
                // Null means the option gains no loot.
                return this.PerilOptionDefinition.LootType;
            }
        }

        /// <summary>
        /// Gets the <see cref="PerilOptionDefinition"/> of the <see cref="BaseModel"/>.
        /// </summary>
        /// <value>The <see cref="PerilOptionDefinition"/> of the <see cref="BaseModel"/>.</value>
        public PerilOptionDefinition PerilOptionDefinition
        {
            get
            {
                // This field is NonSerialized, so it is null after deserialization until
                // SetDefinition runs again. LootType, Title and CostTime throw
                // NullReferenceException until then.
                return this._perilOptionDefinition;
            }
        }

        /// <summary>
        /// Gets the title of the option.
        /// </summary>
        /// <value>The title of the option.</value>
        public string Title
        {
            get
            {
                return this.PerilOptionDefinition.Title;
            }
        }

        /// <summary>
        /// Gets the cost in <see cref="Time"/> of this optoin.
        /// </summary>
        /// <value>The cost time.</value>
        public int? CostTime
        {
            get
            {
                // Defaults to 0 when the JSON has no costTime, so it is null only if the
                // definition was never loaded.
                return this.PerilOptionDefinition.CostTime;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PerilOption"/> class.
        /// </summary>
        /// <param name="definition">The <see cref="PerilOptionDefinition"/> which represents the <see cref="PerilOption"/>.</param>
        /// <param name="ownerPeril">The <see cref="Peril"/> that owns the option.</param>
        public PerilOption(PerilOptionDefinition definition, Peril ownerPeril)
        {
            // The owner is set first so the box built below, and ToString, can reach it.
            this.OwnerPeril = ownerPeril;
            // ChallengeBox is still null at this point, so SetDefinition only stores the
            // definition; the box is created on the next line.
            this.SetDefinition(definition);

            // The box is built from this definition's ChallengeBoxDefinition, with this option as
            // its owner.
            this.ChallengeBox = new ChallengeBox(definition.ChallengeBoxDefinition, this);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sets the <see cref="PerilOptionDefinition"/> of the <see cref="BaseModel"/>.
        /// </summary>
        /// <param name="definition">The definition of the <see cref="PerilOptionDefinition"/> to set.</param>
        public void SetDefinition(PerilOptionDefinition definition)
        {
            this._perilOptionDefinition = definition;

            // On later calls, such as after deserialization, the existing box is updated in place
            // rather than rebuilt. It keeps its identity and owner.
            if (this.ChallengeBox != null)
            {
                this.ChallengeBox.SetDefinition(definition.ChallengeBoxDefinition);
            }
        }
        #endregion

        #region ToString

        /// <inheritdoc/>
        public override string ToString()
        {
            // Throws NullReferenceException if OwnerPeril is null or has no definition.
            return string.Format(
                "[PerilOption: " +
                "OwnerPeril={0}, " +
                "Title={1}, " +
                "CostTime={2}, " +
                "ChallengeBox={3}]",
                this.OwnerPeril.Title,
                this.Title,
                this.CostTime,
                this.ChallengeBox);
        }
        #endregion
    }
}
