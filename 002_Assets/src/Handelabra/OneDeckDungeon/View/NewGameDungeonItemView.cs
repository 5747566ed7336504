/*
 * Shows one dungeon in the new-game list: the card's base setup, its title and difficulty, a
 * defeated marker when the given campaign has conquered it, and a purchase indicator while it
 * isn't playable, tinted for ForestOfShadows dungeons.
 */
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class NewGameDungeonItemView : DungeonCardView
    {
        public Image DefeatedImage;
        public GameObject RequiresPurchaseIndicator;
        public Image RequiresPurchaseImage;
        public DoubleClickToggle Toggle;
        public Color ForestOfShadowsTintColor;

        public void Configure(DungeonCardController dungeon, Engine.Model.Campaign campaign)
        {
            this.Configure(dungeon, false);

            this.TitleLabel.text = dungeon.Title;
            this.DisplayDifficulty(dungeon);
            // With no campaign, the defeated marker stays hidden.
            this.DefeatedImage.gameObject.SetActive(campaign != null && campaign.ConqueredDungeonIdentifiers.Contains(dungeon.Identifier));

            this.UpdatePurchaseIndicator();
            if (RequiresPurchaseImage != null && dungeon.ExpansionIdentifier == "ForestOfShadows")
            {
                RequiresPurchaseImage.color = ForestOfShadowsTintColor;
            }
        }

        /// <summary>
        /// Reads the identifier of the card the view currently shows, so it can be called again
        /// later to refresh the indicator; a view without an indicator is skipped.
        /// </summary>
        public void UpdatePurchaseIndicator()
        {
            if (RequiresPurchaseIndicator != null)
            {
                RequiresPurchaseIndicator.SetActive(!DLCHelper.IsDungeonPlayable(this.Card.Identifier));
            }
        }
    }
}
