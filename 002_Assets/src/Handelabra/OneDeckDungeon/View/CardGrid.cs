/*
 * Fills a grid layout with card views built by CardViewFactory, then scrolls back to the top.
 * ShowCards calls Clear first, so the grid only ever holds the cards of the latest call. With
 * showEncounter, a dungeon or encounter card gets a second view of its opposite face right after
 * the first.
 */
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// A scrolling grid of full-size cards.
    /// </summary>
    public class CardGrid : MonoBehaviour
    {
        public GridLayoutGroup Grid;
        public ScrollRect ScrollRect;

        /// <summary>
        /// Replaces the grid's cards; with showEncounter, a dungeon or encounter card is followed by its other side.
        /// </summary>
        public void ShowCards(IEnumerable<CardController> cards, CardViewFactory.CardViewType viewType, bool showEncounter)
        {
            // Clearing first keeps the previous pile from mixing with the new one.
            Clear();
            foreach (var card in cards)
            {
                CardViewFactory.CreateCardView(card, viewType, this.Grid.transform);
                if (showEncounter && (card.IsDungeon || card.IsEncounter))
                {
                    // The second view shows the face the first did not: FullCardFront pairs with
                    // FullCardBack, and any other view type gets FullCardFront.
                    var otherSide = viewType == CardViewFactory.CardViewType.FullCardFront
                        ? CardViewFactory.CardViewType.FullCardBack
                        : CardViewFactory.CardViewType.FullCardFront;
                    CardViewFactory.CreateCardView(card, otherSide, this.Grid.transform);
                }
            }
            if (this.ScrollRect != null)
            {
                // A normalized vertical position of 1 is the top of the scroll area, so a long
                // pile opens at its first cards.
                this.ScrollRect.verticalNormalizedPosition = 1f;
            }
        }

        public void Clear()
        {
            var parent = this.Grid.transform;
            while (parent.childCount > 0)
            {
                var child = parent.GetChild(0);
                // Detaching lowers childCount at once, while Destroy only takes effect at the end
                // of the frame; without it this loop would keep finding the same child and never
                // end.
                child.SetParent(null);
                Destroy(child.gameObject);
            }
        }
    }
}
