/*
 * Wraps a Challenge model for the controller layer and passes its identity and type flags through
 * read-only. It resolves the card that owns the challenge to that card's controller, and it
 * gathers the dice held in the challenge's boxes. Subclasses supply the box controllers, and the
 * base class flattens their dice into one sequence. The To... methods downcast this controller
 * according to the model's flags and return null when the flag is false.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// The controller for a Challenge.
    /// </summary>
    public abstract class ChallengeController : BaseController
    {   
        #region Properties
        
        /// <summary>
        /// Set once in the constructor. Every pass-through property below reads through it, so a
        /// null body makes them throw NullReferenceException.
        /// </summary>
        protected Challenge Challenge
        {
            get;
            private set;
        }

        public override BaseModel BaseModel
        {
            get
            {
                return Challenge;
            }
        }

        public string Identifier
        {
            get
            {
                return Challenge.Identifier;
            }
        }

        public string Title
        {
            get
            {
                return Challenge.Title;
            }
        }

        public ChallengeType ChallengeType
        {
            get
            {
                return Challenge.ChallengeType;
            }
        }

        public bool IsFoe
        {
            get
            {
                return Challenge.IsFoe;
            }
        }

        public bool IsPeril
        {
            get
            {
                return Challenge.IsPeril;
            }
        }

        public bool IsBoss
        {
            get
            {
                return Challenge.IsBoss;
            }
        }

        public bool IsCombat
        {
            get
            {
                return Challenge.IsCombat;
            }
        }

        public bool IsEncounter
        {
            get
            {
                return Challenge.IsEncounter;
            }
        }

        /// <summary>
        /// Resolved through FindCardController on each read rather than cached, so it follows the
        /// model's current OwnerCard.
        /// </summary>
        public CardController OwnerCardController
        {
            get
            {
                return FindCardController(Challenge.OwnerCard);
            }
        }

        public EncounterCardController OwnerEncounterCardController
        {
            get
            {
                // Reads OwnerCardController twice, which means two lookups. Returns null when
                // there is no owner card or when the owner is not an encounter card.
                if (this.OwnerCardController != null && this.OwnerCardController.IsEncounter)
                {
                    return this.OwnerCardController.ToEncounter();
                }
                return null;
            }
        }

        public abstract IEnumerable<ChallengeBoxController> ChallengeBoxControllers
        {
            get;
        }

        /// <summary>
        /// Built lazily from every box in ChallengeBoxControllers order, so it shows the dice in
        /// the boxes when it is enumerated, not when it was obtained. It is empty when there are no
        /// boxes.
        /// </summary>
        public IEnumerable<Die> DiceInChallegeBoxes
        {
            get
            {
                return ChallengeBoxControllers.SelectMany(cbc => cbc.Dice);
            }
        }

        #endregion

        #region Controller Contructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ChallengeController.ChallengeController"/> class.
        /// </summary>
        /// <param name="gameController">Game controller.</param>
        /// <param name="body">Body.</param>
        public ChallengeController(GameController gameController, Challenge body)
            : base(gameController)
        {
            Challenge = body;
        }

        #endregion

        #region Methods

        public bool IsChallenge(Challenge challenge)
        {
            // Compares the given model with the wrapped one using the == operator.
            return Challenge == challenge;
        }

        public FoeController ToFoe()
        {
            // The cast depends on the model's IsFoe flag, not on a type test. If the flag is set
            // but this instance is not a FoeController, the cast throws InvalidCastException
            // instead of returning null. ToPeril and ToBoss work the same way.
            if (IsFoe)
            {
                return (FoeController)this;
            }
            return null;
        }

        public PerilController ToPeril()
        {
            if (IsPeril)
            {
                return (PerilController)this;
            }
            return null;
        }

        public BossController ToBoss()
        {
            if (IsBoss)
            {
                return (BossController)this;
            }
            return null;
        }
        #endregion
    }
}
