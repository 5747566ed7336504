using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class CannotPlaceDiceEffectController : EffectController
    {
        public BoxContent IfBoxContent { get; private set; }

        public CannotPlaceDiceEffectController(GameController gameController, Effect effect, BoxContent ifBoxContent) : base(gameController, effect)
        {
            AddToAskList(AskType.DieCanBePlacedInChallengeBox);

            IfBoxContent = ifBoxContent;
        }

        /// <summary>
        /// Returns false to forbid and null to defer, never true, so this controller can only block
        /// a placement and never permit one.
        /// </summary>
        public override bool? AskIfDieCanBePlacedInChallengeBox(Die die, ChallengeBoxController box)
        {
            // A heroic die cannot be placed in a box holding the given content.
            if (die.IsHeroic())
            {
                if (box.HasContents(IfBoxContent))
                {
                    return false;
                }
            }

            // Don't know what to do.
            return null;
        }
    }
}
