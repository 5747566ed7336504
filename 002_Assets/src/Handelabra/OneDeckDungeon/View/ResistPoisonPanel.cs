/*
 * Fills the resist-poison panel from the game state: when the check happens, the total poison on
 * heroes, the leaves on open doors, the roll needed and the result of a success.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class ResistPoisonPanel : MonoBehaviour
    {
        public RectTransform DieLocation;
        public TextMeshProUGUI SubheadingLabel;
        public TextMeshProUGUI RollNeededLabel;
        public TextMeshProUGUI TotalPoisonLabel;
        public TextMeshProUGUI TotalLeafLabel;
        public TextMeshProUGUI SuccessLabel;
        public TextMeshProUGUI FailureLabel;

        public void Configure(GameController gc)
        {
            string phaseName = "After exploring";
            if (gc.IsCurrentChallengeBoss())
            {
                phaseName = "At the start of each boss round";
            }
            SubheadingLabel.text = phaseName + ", you must resist poison.";

            // Poison is summed across all heroes.
            int numberOfPoisonTokens = gc.HeroCardControllers.Select(h => h.NumberOfPoisonTokens).Sum();
            TotalPoisonLabel.text = numberOfPoisonTokens.ToString();
            int numberOfLeavesOnOpenDoors = gc.NumberOfLeavesOnOpenDoors;
            TotalLeafLabel.text = numberOfLeavesOnOpenDoors.ToString();
            int numberOfPosionTokensNotRepresentedByLeaves = numberOfPoisonTokens - numberOfLeavesOnOpenDoors;

            // The target is one more than the poison left after subtracting leaves, never below 1.
            // With 5 poison and 2 leaves the target is 4 or higher. With 1 poison and 3 leaves the
            // result is -2 + 1, which is raised to 1.
            int numberNeededForSuccess = Mathf.Max(1, numberOfPosionTokensNotRepresentedByLeaves + 1);
            string rollString = string.Format("{0} or higher", numberNeededForSuccess);
            // Any target above 6 is shown as impossible instead of as a number.
            if (numberNeededForSuccess > 6)
            {
                rollString = "Impossible!";
            }
            RollNeededLabel.text = string.Format("Roll needed for success: {0}", rollString);

            string successResultString = "Remove one <sprite name=\"Poison\"> from a hero.";
            // With a hybrid deck the success text says a success has no effect.
            if(gc.IsHybridDeck)
            {
                successResultString = "No effect due to hybrid deck.";
            }
            SuccessLabel.text = "<color=\"yellow\"><smallcaps>Success:</smallcaps></color> " + successResultString;
        }
    }
}
