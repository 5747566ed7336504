using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public abstract class ExperiencePointsAction : GameAction
    {
        public ExperiencePointsAction(GameController gameController, Game game, BaseController source)
            : base(gameController, game, source)
        {
        }

        /// <summary>
        /// Picks the experience cards to spend from the current level, ordered from fewest points
        /// up, and drops cards whose points are surplus.
        /// </summary>
        protected List<EncounterCardController> DetermineEncounterCardsToUse(int experienceNeeded)
        {
            List<EncounterCardController> experienceCards = CurrentLevelController.ExperienceLocation.CardControllers.Select(cc => cc.ToEncounter()).OrderBy(ecc => ecc.ExperiencePoints).ToList();
            Func<int> getTotalExperience = () => experienceCards.Select(ecc => ecc.ExperiencePoints).Sum();

            // Determine if we need to use LevelUp cards.
            if (getTotalExperience() >= experienceNeeded)
            {
                // Determine how many EXTRA points we've generated
                int experienceExtra = getTotalExperience() - experienceNeeded;

                // We want to remove encounter cards with the most experience first, and we won't touch experience cards with 1 point.
                for (int i = experienceExtra; i >= 2; i--)
                {
                    // Find an experience card with "i" amount of points
                    EncounterCardController experienceCardToRemove = experienceCards.Where(ecc => ecc.ExperiencePoints == i).FirstOrDefault();
                    // Only a card worth exactly i, with i no more than the surplus, is removed, so
                    // the total never drops below what is needed. Cards worth 1 are never removed
                    // because the loop stops at 2. For example, need 3 with cards 1,3,3: the total
                    // is 7 and the surplus 4. At i=3 one 3 is removed, the total becomes 4 and the
                    // surplus 1, so i becomes 2, then 1, and the loop ends with 1,3 kept.
                    if (experienceCardToRemove != null)
                    {
                        // Remove it from our hand
                        experienceCards.Remove(experienceCardToRemove);

                        // And make sure we don't need any other cards besides just this one
                        if (getTotalExperience() > 0)
                        {
                            experienceExtra = getTotalExperience() - experienceNeeded;
                            // Because we removed a card, we need to recount
                            // For example, the hero needs 3 experience and has 2 encounter cards with 3 experience cards (9 total), but only needs 1 of the cards, so we need to remove 2 of them
                            i = experienceExtra + 1; // The added 1 is because "i--" will run at the end which will decrement the final value of i, which we don't want
                        }
                    }
                }
            }
            else
            {
                // In this case every experience card is returned unchanged.
                Log.Warning("LevelUpAction() was called by " + SourceString + ", but the LevelController did not have enough Experience!");
            }
            return experienceCards;
        }
    }
}
