/*
 * Spends experience by moving out of the game the encounter cards picked by
 * DetermineEncounterCardsToUse in ExperiencePointsAction, then adds the given number of potion
 * tokens to the party pool with no Heroic Feat as target. The cards that were moved stay available
 * through EncounterCardsConverted.
 */
using System.Collections.Generic;
using Handelabra;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ConvertExperienceToPotionAction : ExperiencePointsAction
    {
        private List<EncounterCardController> _encounterCardsConverted;

        /// <summary>
        /// Null until DoAction has run; after that it holds the cards that were moved out of the
        /// game.
        /// </summary>
        public IEnumerable<EncounterCardController> EncounterCardsConverted
        { 
            get
            {
                return _encounterCardsConverted;
            }
        }

        public int AmountOfExperiencePoints { get; private set; }

        public int NumberOfPotions { get; private set; }

        public ConvertExperienceToPotionAction(GameController gameController, Game game, BaseController source, int amountOfExperience, int numberOfPotions)
            : base(gameController, game, source)
        {
            this.AmountOfExperiencePoints = amountOfExperience;
            this.NumberOfPotions = numberOfPotions;
        }

        public override void DoAction()
        {
            // If the level holds less experience than requested, the selection routine logs a
            // warning and returns every experience card, so all of them are moved out.
            _encounterCardsConverted = DetermineEncounterCardsToUse(AmountOfExperiencePoints);
            foreach (EncounterCardController ecc in _encounterCardsConverted)
            {
                MoveCard(ecc, OutOfGame);
            }

            // The potion tokens are added even when the experience fell short; the null argument
            // sends them to the party pool rather than to a feat.
            AdjustPotionTokens(NumberOfPotions, null);
        }

        public override string ToFriendlyString()
        {
            string points = AmountOfExperiencePoints.ToString_SingularOrPlural("point", "points");
            string potions = NumberOfPotions.ToString_SingularOrPlural("potion", "potions");
            // Only the nouns are made singular or plural; the numbers are printed unchanged.
            return "Converted " + AmountOfExperiencePoints + " experience " + points + " to " + NumberOfPotions + " " + potions + ".";
        }
    }
}
