/*
 * Wraps a StairsCard so its token count and body text can be read. The typed property casts the
 * base Card each time it is read.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class StairsCardController : CardController
    {
        #region Properties

        private StairsCard StairsCard
        {
            get
            {
                // The cast holds because the constructor passes a StairsCard to the base. A Card
                // of any other type would make it throw InvalidCastException.
                return (StairsCard)Card;
            }
        }

        public int NumberOfTokens
        {
            get
            {
                return StairsCard.TokenCount;
            }
        }

        public string Body
        {
            get
            {
                return StairsCard.Body;
            }
        }

        #endregion

        public StairsCardController(GameController gameController, StairsCard stairsCard)
            : base(gameController, stairsCard)
        {

        }
    }
}
