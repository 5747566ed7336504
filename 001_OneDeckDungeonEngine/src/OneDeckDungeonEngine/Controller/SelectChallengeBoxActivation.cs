/*
 * Represents a prompt asking the decision makers to pick one challenge box from a list, for
 * placing a die, changing a box's color or changing a box's dice capacity. The pick is recorded
 * through GiveInfo into SelectedChallengeBox. DoActivation only deactivates the activation. The
 * reason chooses both the prompt text and the value of IsPlacingDie.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SelectChallengeBoxActivation : Activation
    {
        public IEnumerable<ChallengeBoxController> ChallengeBoxChoices { get; private set; }
        public ChallengeBoxController SelectedChallengeBox { get; private set; }
        public SelectChallengeBoxReason SelectChallengeBoxReason { get; private set; }
        public bool IsPlacingDie { get { return SelectChallengeBoxReason == Engine.SelectChallengeBoxReason.PlaceDie; } }

        public SelectChallengeBoxActivation(GameController gameController, BaseController source, IEnumerable<HeroCardController> decisionMakers, IEnumerable<ChallengeBoxController> boxChoices, Action<Activation> response, SelectChallengeBoxReason reason)
            : base(gameController, source, decisionMakers, response, false, false, null)
        {
            this.ChallengeBoxChoices = boxChoices;
            this.SelectChallengeBoxReason = reason;
        }

        public void GiveInfo(ChallengeBoxController selectedChallengeBox)
        {
            // The box is stored as given, with no check that it is one of ChallengeBoxChoices and
            // no check for null.
            this.SelectedChallengeBox = selectedChallengeBox;
        }

        public override void DoActivation()
        {
            DeactivateSelf();
        }

        public override string ToFriendlyString()
        {
            string text = "";
            switch (SelectChallengeBoxReason)
            {
                case Engine.SelectChallengeBoxReason.PlaceDie:
                    text = "Select where to place the die...";
                    break;
                case Engine.SelectChallengeBoxReason.ChangeBoxColor:
                    text = "Select a challenge box to change its color...";
                    break;
                case Engine.SelectChallengeBoxReason.ChangeDiceCapacity:
                    text = "Select a challenge box to change its dice capacity...";
                    break;
                default:
                    // A reason without a case here still produces text, so the prompt can always
                    // be shown.
                    text = "WARNING: Incoming SelectChallengeBoxActivation has unhandled SelectChallengeBoxActivationReason.";
                    break;
            }
            // The reason text is followed by the choices as a comma list in brackets, one entry
            // per box.
            return text + " [" + ChallengeBoxChoices.Select(cbc => cbc.ToFriendlyString()).ToCommaList() + "]";
        }
    }
}
