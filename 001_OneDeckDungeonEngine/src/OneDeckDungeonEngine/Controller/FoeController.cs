/*
 * Controls a foe challenge. At construction it wraps the foe's optional effect in an effect
 * controller and builds the challenge box controllers once from the foe's boxes, keeping that list
 * for the life of the controller.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class FoeController : ChallengeController
    {
        private List<ChallengeBoxController> _challengeBoxControllers;

        /// <summary>
        /// Casts the base challenge, which the constructor supplied as a Foe.
        /// </summary>
        private Foe Foe
        {
            get
            {
                return (Foe)Challenge;
            }
        }

        public EffectController EffectController { get; private set; }

        public override IEnumerable<ChallengeBoxController> ChallengeBoxControllers
        {
            get
            {
                return _challengeBoxControllers;
            }
        }

        /// <summary>
        /// False when the foe model had no effect, since EffectController is only created for a
        /// non-null effect.
        /// </summary>
        public bool HasEffect
        {
            get
            {
                return EffectController != null;
            }
        }

        public FoeController(GameController gameController, Foe foe) : base(gameController, foe)
        {
            if (foe.Effect != null)
            {
                this.EffectController = CreateEffectController(foe.Effect);
            }

            this._challengeBoxControllers = CreateChallengeBoxControllers(foe.ChallengeBoxes);
        }

        public override string ToString()
        {
            return string.Format("[FoeController: Identifier={0}, Title={1}, EffectController={2}, ChallengeBoxes=[{3}]]",
                Identifier, Title, EffectController, ChallengeBoxControllers.ToCommaList());
        }
    }
}
