/*
 * Fills one row of the campaign history list. Configure builds the row from a finished game's
 * PlayedGameInfo, and ConfigureForCurrentGame builds it from the campaign's unfinished game. Both
 * set a one-based game number, a summary sentence whose verb agrees with the hero count, the win
 * marker and the checkmark text. Both then call UpdateImages, which shows the dungeon sprite and
 * fills the hero slots from the same atlas by identifier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// Displays a game from the campaign history.
    /// </summary>
    public class CampaignGameEntry : MonoBehaviour
    {
        public TextMeshProUGUI NumberLabel;
        public TextMeshProUGUI SummaryLabel;
        public Image DungeonImage;
        public GameObject[] HeroObjects;
        public Image[] HeroImages;
        public SpriteAtlas SpriteAtlas;
        public GameObject WinIndicator;
        public TextMeshProUGUI CheckmarksLabel;

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
        }

        public void Configure(PlayedGameInfo info)
        {
            // GameNumber counts from zero, so game 0 shows as "1".
            NumberLabel.text = (info.GameNumber + 1).ToString();

            string summaryFormat = null;
            string targetName = null;
            DungeonCardDefinition dungeonDefinition = DefinitionCache.GetDungeonCardDefinition(info.DungeonIdentifier);

            // Only a defeated boss counts as a win. Every other result names the dungeon instead
            // of its boss and hides the win marker.
            if (info.EndingResult == EndingResult.WinBossDefeated)
            {
                summaryFormat = "{0} {1} victorious over the {2}";
                targetName = dungeonDefinition.BossDefinition.Title;
                WinIndicator.SetActive(true);
            }
            else
            {
                summaryFormat = "{0} {1} defeated in the {2}";
                targetName = dungeonDefinition.Title;
                WinIndicator.SetActive(false);
            }

            // Hero titles are looked up by identifier and joined with " & ". Two heroes give "A &
            // B were victorious over the X".
            string heroNames = info.HeroCardIdentifiers.Select<string, string>(h => DefinitionCache.GetHeroCardDefinition(h).Title).ToRecursiveString(" & ");
            string wasWere = info.HeroCardIdentifiers.Count() == 1 ? "was" : "were";
            SummaryLabel.text = string.Format(summaryFormat, heroNames, wasWere, targetName);

            if (info.CheckmarksEarned > 0)
            {
                // Builds a TextMeshPro sprite tag whose name is the checkbox colour followed by
                // "Checked". A sprite with that name must exist in the label's sprite asset.
                CheckmarksLabel.text = string.Format("{0} <sprite name=\"{1}Checked\">", info.CheckmarksEarned, info.CheckboxColor);
            }
            else
            {
                // A null text clears the label, so rows with no checkmarks show nothing.
                CheckmarksLabel.text = null;
            }

            UpdateImages(info.DungeonIdentifier, info.HeroCardIdentifiers);
        }

        /// <summary>
        /// Shows the campaign's game in progress.
        /// </summary>
        public void ConfigureForCurrentGame(Campaign campaign)
        {
            Game game = campaign.CurrentGame;
            // The campaign must have a current game number here, because .Value on a null nullable
            // throws.
            NumberLabel.text = (campaign.CurrentGameNumber.Value + 1).ToString();

            // ToList fixes the identifiers once, because they are enumerated three times: for the
            // names, for the count and in UpdateImages.
            IEnumerable<string> heroIdentifiers = game.HeroCards.Select(h => h.Identifier).ToList();
            string heroNames = heroIdentifiers.Select(h => DefinitionCache.GetHeroCardDefinition(h).Title).ToRecursiveString(" & ");
            string isAre = heroIdentifiers.Count() == 1 ? "is" : "are";
            SummaryLabel.text = string.Format("{0} {1} exploring the {2}", heroNames, isAre, DefinitionCache.GetDungeonCardDefinition(game.DungeonCard.Identifier).Title);
            WinIndicator.SetActive(false);
            CheckmarksLabel.text = null;

            UpdateImages(game.DungeonCard.Identifier, heroIdentifiers);
        }

        /// <summary>
        /// Hero slots beyond the number of heroes are hidden. With one hero and two slots, slot 0
        /// is shown and slot 1 is hidden. HeroObjects must be at least as long as HeroImages.
        /// </summary>
        private void UpdateImages(string dungeonIdentifier, IEnumerable<string> heroIdentifiers)
        {
            DungeonImage.sprite = SpriteAtlas.GetSprite(dungeonIdentifier);

            for (int i = 0; i < HeroImages.Length; i++)
            {
                // ElementAtOrDefault gives null past the end of the list, and null marks an empty
                // slot.
                string heroIdentifier = heroIdentifiers.ElementAtOrDefault(i);
                if (heroIdentifier != null)
                {
                    HeroObjects[i].SetActive(true);
                    HeroImages[i].sprite = SpriteAtlas.GetSprite(heroIdentifier);
                }
                else
                {
                    HeroObjects[i].SetActive(false);
                }
            }
        }
    }
}
