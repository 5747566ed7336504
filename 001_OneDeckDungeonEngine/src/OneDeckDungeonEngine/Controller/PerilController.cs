/*
 * Controls a peril challenge made of two options, each with its own option controller created at
 * construction. The peril model stores which option is current as a nullable index, and this
 * controller maps that index onto option one or option two. The challenge boxes are taken from the
 * options, one per option.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class PerilController : ChallengeController
    {
        private Peril Peril { get; set; }

        public override BaseModel BaseModel
        {
            get
            {
                return Peril;
            }
        }

        public PerilOptionController PerilOptionOneController { get; private set; }

        public PerilOptionController PerilOptionTwoController { get; private set; }

        /// <summary>
        /// Builds a new two-element array on every read with option one first, so index 0 means
        /// option one and index 1 means option two.
        /// </summary>
        public IEnumerable<PerilOptionController> PerilOptionControllers
        {
            get
            {
                return new PerilOptionController[] { PerilOptionOneController, PerilOptionTwoController };
            }
        }

        public int? CurrentPerilOptionIndex
        {
            get
            {
                return Peril.CurrentPerilOptionIndex;
            }
        }

        /// <summary>
        /// Returns null when no option is selected or when the index is 2 or more. For example,
        /// index 1 gives option two.
        /// </summary>
        public PerilOptionController CurrentPerilOptionController
        {
            get
            {
                if (CurrentPerilOptionIndex != null && CurrentPerilOptionIndex < PerilOptionControllers.Count() && CurrentPerilOptionIndex != null)
                {
                    return PerilOptionControllers.ElementAt<PerilOptionController>(CurrentPerilOptionIndex.Value);
                }

                return null;
            }
        }

        /// <summary>
        /// Projected lazily from the options, so each enumeration reads the current box controllers
        /// of both options.
        /// </summary>
        public override IEnumerable<ChallengeBoxController> ChallengeBoxControllers
        {
            get
            {
                return PerilOptionControllers.Select(poc => poc.ChallengeBoxController);
            }
        }


        public PerilController(GameController gameController, Peril peril) : base(gameController, peril)
        {
            this.Peril = peril;

            PerilOptionOneController = new PerilOptionController(GameController, peril.PerilOptionOne, this);
            PerilOptionTwoController = new PerilOptionController(GameController, peril.PerilOptionTwo, this);
        }



        public override string ToString()
        {
            return string.Format("[PerilController: Identifier={0}, PerilOptionControllers=[{1}], CurrentPerilOptionIndex={2}, CurrentPerilOptionController={3}, ChallengeBoxControllers={4}]",
                Identifier, PerilOptionControllers.ToCommaList(), CurrentPerilOptionIndex, CurrentPerilOptionController, ChallengeBoxControllers);
        }
    }
}
