namespace Handelabra.OneDeckDungeon.Engine.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents some kind of Challenge--currently <see cref="Foe"/> or <see cref="Peril"/> cards in the game OneDeckDungeon. These are <see cref="BaseModel"/>s to facilitate use in queries, etc.
    /// </summary>
    [Serializable]
    public abstract class Challenge : BaseModel
    {
        #region Fields

        /// <summary>
        /// The <see cref="ChallengeDefinition"/> of this model.
        /// </summary>
        [NonSerialized]
        private ChallengeDefinition _challengeDefinition;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="Card"/> that the <see cref="Challenge"/> belongs to.
        /// </summary>
        /// <value>The <see cref="Card"/> that is the source of the <see cref="Challenge"/>.</value>
        public Card OwnerCard { get; private set; }

        /// <summary>
        /// Gets the type of challenge.
        /// </summary>
        /// <value>The <see cref="ChallengeType" /> of the challenge <see cref="Card" />.</value>
        public ChallengeType ChallengeType { get; private set; }

        /// <summary>
        /// Gets the card as an encounter card. Useful for checking whether the card is one.
        /// </summary>
        /// <value>The owner card, cast as an <see cref="EncounterCard" />, or null if not an encounter card.</value>
        public EncounterCard OwnerEncounterCard
        {
            get
            {
                // The cast relies on IsEncounter being true only for EncounterCard instances. A
                // null owner, or any other card, yields null instead.
                if (this.OwnerCard != null && this.OwnerCard.IsEncounter)
                {
                    return (EncounterCard)this.OwnerCard;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the <see cref="ChallengeBox">ChallengeBoxes</see> attached to the <see cref="Challenge" />.
        /// </summary>
        /// <value>A <see cref="List{T}"/> of <see cref="ChallengeBox">ChallengeBoxes</see> attached to the <see cref="Challenge" />.</value>
        public abstract IEnumerable<ChallengeBox> ChallengeBoxes { get; }

        /// <summary>
        /// Gets the <see cref="ChallengeDefinition"/> for this <see cref="Challenge"/>.
        /// </summary>
        /// <value>The <see cref="ChallengeDefinition"/> for this <see cref="Challenge"/>.</value>
        public ChallengeDefinition ChallengeDefinition
        {
            get
            {
                // This field is NonSerialized, so after deserialization it stays null until
                // SetDefinition is called again. Every getter that reads through it throws
                // NullReferenceException until then.
                return this._challengeDefinition;
            }
        }

        /// <summary>
        /// Gets the title of the challenge.
        /// </summary>
        /// <value>The title of the challenge.</value>
        public string Title
        {
            get
            {
                return this.ChallengeDefinition.Title;
            }
        }

        /// <summary>
        /// Gets the amount of experience gained on defeating/overcoming the challenge.
        /// </summary>
        /// <value>The amount of experience gained on defeating/overcoming the challenge.</value>
        public int ExperiencePoints
        {
            get
            {
                // ExperiencePoints is nullable on the definition, and .Value throws
                // InvalidOperationException when it is empty. ChallengeDefinition.LoadJSON fills
                // it only for Foe and Peril, so any other ChallengeType throws here unless a
                // subclass sets it.
                return this.ChallengeDefinition.ExperiencePoints.Value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is a <see cref="Foe"/> challenge.
        /// </summary>
        /// <value><c>true</c> if this is a <see cref="Foe"/> challenge; otherwise, <c>false</c>.</value>
        public bool IsFoe
        {
            get
            {
                return this.ChallengeType == ChallengeType.Foe;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is a <see cref="Peril"/> challenge.
        /// </summary>
        /// <value><c>true</c> if this is a <see cref="Peril"/> challenge; otherwise, <c>false</c>.</value>
        public bool IsPeril
        {
            get
            {
                return this.ChallengeType == ChallengeType.Peril;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is a <see cref="Boss" /> challenge.
        /// </summary>
        /// <value><c>true</c> if this is a <see cref="Boss" /> challenge; otherwise, <c>false</c>.</value>
        public bool IsBoss
        {
            get
            {
                return this.ChallengeType == ChallengeType.Boss;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Challenge"/> belongs to an <see cref="EncounterCard"/>.
        /// </summary>
        /// <value><c>true</c> if this <see cref="Challenge"/> belongs to an <see cref="EncounterCard"/>; otherwise, <c>false</c>.</value>
        public bool IsEncounter
        {
            get
            {
                // Delegates to OwnerEncounterCard so the flag and the cast can never disagree.
                return this.OwnerEncounterCard != null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Challenge"/> is a combat challenge (either an encounter <see cref="Foe"/> or a <see cref="Boss"/>).
        /// </summary>
        /// <value><c>true</c> if this <see cref="Challenge"/> is a combat challenge (either an encounter <see cref="Foe"/> or a <see cref="Boss"/>); otherwise, <c>false</c>.</value>
        public bool IsCombat
        {
            get
            {
                // Decided only by ChallengeType, so a Peril or any other type counts as
                // non-combat.
                return this.IsFoe || this.IsBoss;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Challenge"/> class.
        /// </summary>
        /// <param name="card">The <see cref="Card"/> that contains the challenge.</param>
        /// <param name="definition">The <see cref="ChallengeDefinition"/> which represents the challenge.</param>
        public Challenge(Card card, ChallengeDefinition definition)
        {
            // The Identifier is taken from the definition, so every challenge built from one
            // definition shares it.
            this.Identifier = definition.Identifier;
            this.OwnerCard = card;
            // This calls the virtual SetDefinition, so a subclass override runs here, before the
            // subclass constructor body has executed.
            this.SetDefinition(definition);

            // ChallengeType is copied once from the constructor's definition. A later
            // SetDefinition call does not change it.
            this.ChallengeType = definition.ChallengeType;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sets the <see cref="ChallengeDefinition"/>. Useful for serialization when some properties can't be saved, and for definition level effects that modify this challenge.
        /// </summary>
        /// <param name="definition">The <see cref="ChallengeDefinition"/> of the <see cref="Challenge"/>.</param>
        public virtual void SetDefinition(ChallengeDefinition definition)
        {
            // Only the reference is replaced. ChallengeType, Identifier and OwnerCard keep their
            // constructor values.
            this._challengeDefinition = definition;
        }

        /// <summary>
        /// Creates a list of <see cref="ChallengeBox"/>s from a list of <see cref="ChallengeBoxDefinition"/>s.
        /// </summary>
        /// <param name="definitions">The <see cref="ChallengeBoxDefinition"/>s.</param>
        /// <returns>A new list of <see cref="ChallengeBox"/>s from the specified <see cref="ChallengeBoxDefinition"/>s.</returns>
        protected List<ChallengeBox> CreateChallengeBoxes(IEnumerable<ChallengeBoxDefinition> definitions)
        {
            // Each call makes new ChallengeBox instances. An empty sequence gives an empty list,
            // and a null sequence throws.
            List<ChallengeBox> createdBoxes = new List<ChallengeBox>();
            foreach (ChallengeBoxDefinition def in definitions)
            {
                // Each box gets this challenge as its owner.
                ChallengeBox cbox = new ChallengeBox(def, this);
                createdBoxes.Add(cbox);
            }

            return createdBoxes;
        }

        /// <summary>
        /// Casts this <see cref="Challenge" /> as a <see cref="Peril" />.
        /// </summary>
        /// <returns>A <see cref="Peril" /> if the <see cref="Challenge" /> is a <see cref="Peril" />; null otherwise.</returns>
        public Peril ToPeril()
        {
            if (this.IsPeril)
            {
                // Checking the type first relies on ChallengeType.Peril occurring only on Peril
                // instances. Otherwise the cast would throw InvalidCastException.
                return (Peril)this;
            }

            return null;
        }

        /// <summary>
        /// Casts this <see cref="Challenge" /> as a <see cref="Boss" />.
        /// </summary>
        /// <returns>A <see cref="Boss" /> if the <see cref="Challenge" /> is a <see cref="Boss" />; null otherwise.</returns>
        public Boss ToBoss()
        {
            if (this.IsBoss)
            {
                // As with ToPeril, ChallengeType.Boss must occur only on Boss instances, or this
                // cast throws.
                return (Boss)this;
            }

            return null;
        }
        #endregion
    }
}
