/*
 * Applies a flat adjustment to challenge box values while a stored flag is on. DoEffect sets the
 * flag and adjusts matching active boxes at once, and the ChallengeBoxValueIsAdjusted ask is
 * answered with the same amount for later queries. The flag is cleared when the game leaves the
 * end-of-encounter or end-of-round state, and the armor and multi-box options narrow which boxes
 * qualify.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class AdjustChallengeBoxValuesEffectController : EffectController
    {
        public int Adjustment { get; private set; }

        /// <summary>
        /// Held in the controller's property store rather than a field, and false until DoEffect
        /// runs.
        /// </summary>
        public bool IsAdjustmentInEffect
        {
            get { return GetPropertyBool("IsAdjustmentInEffect", false).Value; }
            set { SetPropertyBool("IsAdjustmentInEffect", value); }
        }
        public bool IfArmorBox { get; private set; }
        public bool IfMultiBox { get; private set; }

        public AdjustChallengeBoxValuesEffectController(GameController gameController, Effect effect, int adjustment, bool ifArmorBox, bool ifMultiBox)
            : base(gameController, effect)
        {
            this.Adjustment = adjustment;
            StartWatchingActions();
            AddToAskList(AskType.ChallengeBoxValueIsAdjusted);
            this.IfArmorBox = ifArmorBox;
            this.IfMultiBox = ifMultiBox;
        }

        public override bool CanBeEnabledNow()
        {
            if (IfArmorBox)
            {
                // An armor-only adjustment cannot be enabled unless the current challenge has an
                // active armor box; the multi-box option is not checked here.
                if (!ActiveChallengeBoxesForCurrentChallenge.Any(cbc => cbc.IsArmor))
                {
                    return false;
                }
            }
            return true;
        }

        public override void DoEffect()
        {
            IsAdjustmentInEffect = true;
            AdjustChallengeBoxValues();
        }

        public override void AfterAction(GameAction action)
        {
            if (IsChangeStateAction(action, a => a.FromStateController != null && (a.FromStateController.IsStateType(StateType.EndOfEncounter) || a.FromStateController.IsStateType(StateType.EndOfRound))))
            {
                IsAdjustmentInEffect = false;
            }
        }

        public override int? AskForChallengeBoxValueAdjustments(ChallengeBoxController box)
        {
            if (IsAdjustmentInEffect)
            {
                bool adjustChallengeBoxValue = true;
                // The options combine with AND: with both set, a box must be an armor box and also
                // a multi box.
                if (IfArmorBox)
                {
                    adjustChallengeBoxValue &= box.IsArmor;
                }
                if (IfMultiBox)
                {
                    adjustChallengeBoxValue &= box.IsMultiBox;
                }
                if (adjustChallengeBoxValue) 
                {
                    return Adjustment;
                }
            }
            // A box that does not match, or any box once the flag is off, gets the base answer.
            return base.AskForChallengeBoxValueAdjustments(box);
        }

        private void AdjustChallengeBoxValues()
        {
            IEnumerable<ChallengeBoxController> challengeBoxes = this.ActiveChallengeBoxesForCurrentChallenge;
            Dictionary<ChallengeBoxController, int?> adjustedChallengeBoxControllers = new Dictionary<ChallengeBoxController, int?>();
            foreach (ChallengeBoxController challengeBoxController in challengeBoxes)
            {
                // Old values are recorded for every box the ask returns an amount for, and only
                // then are boxes adjusted; e.g. with Adjustment -1, a box at 5 is passed old value
                // 5 and change -1.
                if (AskForChallengeBoxValueAdjustments(challengeBoxController) != null)
                {
                    adjustedChallengeBoxControllers.Add(challengeBoxController, challengeBoxController.BoxValue);
                }
            }
            foreach (ChallengeBoxController challengeBoxController in adjustedChallengeBoxControllers.Keys)
            {
                AdjustChallengeBoxValue(challengeBoxController, adjustedChallengeBoxControllers[challengeBoxController], this.Adjustment);
            }
        }
    }
}
