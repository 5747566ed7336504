/*
 * Sets the dice capacity of one chosen single challenge box to two until the encounter or round
 * ends. Only non-multi boxes of the current challenge can be chosen, and the effect can be enabled
 * only when at least one exists. DoEffect takes the only candidate directly or asks the owner hero
 * to pick one; the choice is stored as a property, and the capacity query returns 2 for that box.
 * On the change into end of encounter or end of round the choice is cleared, the box's capacity is
 * reapplied and watching stops.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    //NAME ONE: Active Skill -- RESIZE
    //The capacity of one monster strength box is two.
    public class SetChallengeBoxCapacityEffectController : EffectController
    {
        /// <summary>
        /// Stored in the property bag; the getter reads through the active challenge box lookup.
        /// </summary>
        public ChallengeBoxController ChosenChallengeBox
        {
            get
            {
                return GetPropertyActiveChallengeBoxController("ChosenChallengeBox");
            }
            set
            {
                SetPropertyChallengeBoxController("ChosenChallengeBox", value);
            }
        }

        public SetChallengeBoxCapacityEffectController(GameController gameController, Effect effect)
            : base(gameController, effect)            
        {
            AddToAskList(AskType.ChallengeBoxDiceCapacity);
        }

        public override bool CanBeEnabledNow()
        {
            // Disabled when the current challenge has no non-multi box.
            return GetSelectableChallengeBoxControllers().Count() > 0;
        }

        public override int? AskForChallengeBoxDiceCapacity(ChallengeBoxController box)
        {
            // Only the chosen box gets capacity 2; a null box or any other box keeps the base
            // answer.
            if (box != null && ChosenChallengeBox == box)
            {
                return 2;
            }
            else
            {
                return base.AskForChallengeBoxDiceCapacity(box);
            }
        }

        public override void DoEffect()
        {
            IEnumerable<ChallengeBoxController> controllers = GetSelectableChallengeBoxControllers();
            // Count is re-evaluated on each call because the query is lazy. With zero candidates
            // nothing is chosen, yet watching still starts below.
            if (controllers.Count() == 1)
            {
                SetChallengeBoxResponse(controllers.First());
            }
            else if (controllers.Count() > 1)
            {
                ActivateSelectChallengeBox(controllers, delegate(SelectChallengeBoxActivation a)
                {
                    SetChallengeBoxResponse(a.SelectedChallengeBox);
                }, SelectChallengeBoxReason.ChangeDiceCapacity, OwnerHeroCardController.ToEnumerable());
            }
            // Watching starts here, before any prompt resolves, so the end-of-encounter reset is
            // armed either way.
            StartWatchingActions();
        }

        private void SetChallengeBoxResponse(ChallengeBoxController box)
        {
            // The choice is stored before reapplying capacity so the capacity query already
            // answers 2 for this box.
            ChosenChallengeBox = box;
            SetChallengeBoxDiceCapacity(box);
        }

        private IEnumerable<ChallengeBoxController> GetSelectableChallengeBoxControllers()
        {
            // Multi-boxes are excluded from selection.
            return from cbc in ActiveChallengeBoxesForCurrentChallenge
                   where !cbc.IsMultiBox
                   select cbc;
        }

        public override void AfterAction(GameAction action)
        {
            if (IsChangeStateAction(action, (ChangeStateAction a) => a.ToStateController.StateType == StateType.EndOfEncounter ||
                 a.ToStateController.StateType == StateType.EndOfRound))
            {
                // The box is kept in a local before clearing the choice, so its capacity is
                // reapplied after the query stops returning 2 for it.
                ChallengeBoxController current = ChosenChallengeBox;
                ChosenChallengeBox = null;
                SetChallengeBoxDiceCapacity(current);
                StopWatchingActions();
            }
        }
    }
}
