/*
 * Configures a stairs card as usual, then swaps its image for the Forest of Shadows sprite when
 * the game is in that mode.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View {
    public class StairsCardView : CardView {
        public Canvas Canvas;
        public CanvasGroup CanvasGroup;

        public Sprite ForestOfShadowsCardSprite;

        #region Configure

        public override void Configure(CardController controller, bool frontSide) {
            base.Configure(controller, frontSide);

            // If either the image or the alternate sprite is unassigned, the image from the base
            // configuration stays.
            if (this.CardImage != null && this.ForestOfShadowsCardSprite != null) {
                if (controller.GameController.IsForestOfShadowsMode) {
                    this.CardImage.sprite = ForestOfShadowsCardSprite;
                }
            }
        }

        #endregion Configure
    }
}
