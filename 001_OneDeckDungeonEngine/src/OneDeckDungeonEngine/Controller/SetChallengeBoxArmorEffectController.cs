using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SetChallengeBoxArmorEffectController : EffectController
    {
        /// <summary>
        /// Stored as a property with a default of false, so a fresh effect starts out not in
        /// effect.
        /// </summary>
        private bool IsInEffect { get { return GetPropertyBool("IsInEffect", false).Value; } set { SetPropertyBool("IsInEffect", value); } }

        /// <summary>
        /// This is the set of Challenge Boxes that are being modified by the effect.
        /// </summary>
        private IEnumerable<ChallengeBoxController> ModifiedChallengeBoxes { get { return GetPropertyActiveChallengeBoxControllers("SelectedChallengeBoxes"); } set { SetPropertyChallengeBoxControllers("SelectedChallengeBoxes", value); } }

        #region Constructors

        public SetChallengeBoxArmorEffectController(GameController gameController, Effect effect)
            : base(gameController, effect)
        {
            // Registers to be asked ChallengeBoxIsArmor, which AskIfChallengeBoxIsArmor answers.
            AddToAskList(AskType.ChallengeBoxIsArmor);
        }

        #endregion Constructors


        public override bool? AskIfChallengeBoxIsArmor(ChallengeBoxController box)
        {
            // While in effect, every box answers not armor, not only the boxes recorded here.
            if (IsInEffect)
            {
                return false;
            }

            return base.AskIfChallengeBoxIsArmor(box);
        }


        public override void DoEffect()
        {
            // The armor boxes are recorded before they are cleared, so the same boxes can be
            // restored later.
            ModifiedChallengeBoxes = FindActiveChallengeBoxes(cbc => cbc.IsArmor, true);

            IsInEffect = true;

            //change all challenge boxes in the selection so that they are no longer armor.
            foreach (ChallengeBoxController cbc in ModifiedChallengeBoxes)
            {
                SetChallengeBoxArmor(cbc, false);
            }
            StartWatchingActions();
        }

        public override void AfterAction(GameAction action)
        {
            if (IsInEffect)
            {
                // Armor comes back at whichever comes first, the end of the encounter or the end
                // of the round. Watching then stops, so this restores only once.
                if (IsChangeStateAction(action, a => a.ToStateController.IsStateType(StateType.EndOfEncounter) || a.ToStateController.IsStateType(StateType.EndOfRound)))
                {
                    //once the encounter is over change the ChallengeBox's that are presently non-armors back to being armors.
                    foreach (ChallengeBoxController cbc in ModifiedChallengeBoxes)
                    {
                        SetChallengeBoxArmor(cbc, true);
                    }
                    IsInEffect = false;
                    StopWatchingActions();
                }
            }
        }
    }
}
