/*
 * Exposes a Level card's numbers: item and skill limits by player count, potion tokens gained,
 * bonus heroic dice, and experience thresholds. It owns a location controller for the level's
 * experience area, and the experience points of that area's encounter cards add up to the level's
 * current experience. The constructor builds that location controller, so ExperienceLocation is
 * set before any member uses it.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class LevelController : CardController
    {
        #region Properties

        /// <summary>
        /// Holds the model typed as a Level, so the properties below read it without casting. It is
        /// set only in the constructor.
        /// </summary>
        private Level Level
        {
            get;
            set;
        }

        public override BaseModel BaseModel
        {
            get
            {
                return Level;
            }
        }

        public int LevelNumber
        {
            get
            {
                return Level.LevelNumber;
            }
        }

        public int MaximumNumberOfItems
        {
            get
            {
                // Uses the one-player limit only when there is exactly one hero. Any other count,
                // including zero, uses the two-player value. MaximumNumberOfSkills chooses the
                // same way.
                if (NumberOfHeroes == 1)
                {
                    return MaximumNumberOfItemsOnePlayer;
                }
                else
                {
                    return MaximumNumberOfItemsTwoPlayers;
                }
            }
        }

        public int MaximumNumberOfItemsOnePlayer
        {
            get
            {
                return Level.MaximumNumberOfItemsOnePlayer;
            }
        }

        public int MaximumNumberOfSkillsOnePlayer
        {
            get
            {
                return Level.MaximumNumberOfSkillsOnePlayer;
            }
        }

        public int MaximumNumberOfSkills
        {
            get
            {
                if (NumberOfHeroes == 1)
                {
                    return MaximumNumberOfSkillsOnePlayer;
                }
                else
                {
                    return MaximumNumberOfSkillsTwoPlayers;
                }

            }
        }

        public int MaximumNumberOfItemsTwoPlayers
        {
            get
            {
                return Level.MaximumNumberOfItemsTwoPlayers;
            }
        }

        public int MaximumNumberOfSkillsTwoPlayers
        {
            get
            {
                return Level.MaximumNumberOfSkillsTwoPlayers;
            }
        }

        public int NumberOfPotionTokensGained
        {
            get
            {
                return Level.NumberOfPotionsGained;
            }
        }

        public int NumberOfBonusHeroicDice
        {
            get
            {
                return Level.NumberOfBonusHeroicDice;
            }
        }

        /// <summary>
        /// Nullable and passed through unchanged. A null value means the level model gives no
        /// threshold.
        /// </summary>
        public int? ExperienceToLevelUp
        {
            get
            {
                return Level.ExperienceToLevelUp;
            }
        }

        public int? ExperienceToGainPotionToken
        {
            get
            {
                return Level.ExperienceToGainPotionToken;
            }
        }

        public LocationController ExperienceLocation
        {
            get;
            private set;
        }

        public int CurrentLevelExperiencePoints
        {
            get
            {
                // Sums the experience points of the encounter cards in the experience location. An
                // empty location gives 0; cards worth 2, 3 and 1 give 6.
                return ExperienceLocation.EncounterCardControllers.Select(ecc => ecc.ExperiencePoints).Sum();
            }
        }

        #endregion

		public LevelController(GameController gameController, Level level)
			: base(gameController, level)
		{
            Level = level;
            CreateControllers();
		}

        /// <summary>
        /// Creates any additional controllers that are required for this controller.
        /// </summary>
        public void CreateControllers()
        {
            // Calling CreateControllers again builds a new LocationController and replaces the
            // previous one.
            ExperienceLocation = new LocationController(GameController, Level.ExperienceLocation);
        }

        public bool IsLevel(Level level)
        {
            // Compares the given model with the wrapped one using the == operator.
            return Level == level;
        }
    }
}
