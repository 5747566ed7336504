using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Controller;
using TMPro;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// A panel over the game table showing a pile of cards (the discard pile, the experience cards) in a grid, with a title.
    /// </summary>
    public class CardGridPanel : MonoBehaviour
    {
        public CardGrid CardGrid;
        public TextMeshProUGUI TitleLabel;

        public void ShowCardGrid(IEnumerable<CardController> cards, CardViewFactory.CardViewType viewType, bool showEncounter, string title)
        {
            // The grid clears itself on every call, so showing a new pile replaces the old one
            // instead of appending to it.
            this.TitleLabel.text = title;
            this.gameObject.SetActive(true);
            this.CardGrid.ShowCards(cards, viewType, showEncounter);
        }
    }
}
