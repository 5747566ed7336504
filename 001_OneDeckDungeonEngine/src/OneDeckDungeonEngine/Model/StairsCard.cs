namespace Handelabra.OneDeckDungeon.Engine.Model
{
    using System;

    /// <summary>
    /// Represents a <see cref="StairsCard"/> in the game OneDeckDungeon.
    /// </summary>
    [Serializable]
    public class StairsCard : Card
    {
        #region Properties

        /// <summary>
        /// Gets the number of tokens on the <see cref="StairsCard"/>.
        /// </summary>
        /// <value>The token count.</value>
        public int TokenCount { get; private set; }

        /// <inheritdoc/>
        public string Body
        {
            get
            {
                // The stairs card has no definition, so its rules text is fixed here.
                return "While visible, place a damage token here for each time spent. Each time there are three tokens here, place one on a hero and remove the other two. At the end of any turn, the heroes may Descend. If this card is revealed while spending time to start a turn, the heroes may Descend immediately.";
            }
        }

        /// <inheritdoc/>
        public override BaseDefinition Definition
        {
            get
            {
                // Always null, so callers that read Definition must handle a card without one.
                return null;
            }
        }
        #endregion

        /// <inheritdoc/>/
        // The Identifier is used as the name because StairsCard doesn't have a definition.
        public StairsCard()
            : base(CardType.Stairs, "StairsCard", "Stairs")
        {
            // A new stairs card starts with no tokens.
            this.TokenCount = 0;
        }

        /// <summary>
        /// Adds the specified number of tokens. Can be negative.
        /// </summary>
        /// <param name="adjustment">The change to apply to the token count. Can be negative to remove tokens.</param>
        public void AdjustTokens(int adjustment)
        {
            // The count is clamped at zero, with no upper limit. For example, with 1 token,
            // AdjustTokens(-3) logs a warning and leaves 0, not -2. Converting three tokens into
            // one on a hero is not done here.
            this.TokenCount += adjustment;
            if (this.TokenCount < 0)
            {
                Log.Warning("StairsCard.AdjustTokens() was called with an adjustment that would make it less than 0.");
                this.TokenCount = 0;
            }
        }
    }
}
