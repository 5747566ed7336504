/*
 * Lets the owning skill discard one open door from the door area, at most once per floor, and only
 * while the choose-dungeon-option state is current. The skill adds itself to the special skill
 * activation list at game start. When activated, a single open door is discarded at once; with
 * several, the player picks one through a card selection whose callback does the discard.
 * IsInEffect blocks a second activation while that selection is pending.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    //SKILL MENU; DISCARD A TOMB DOOR:
    //During the explore a new area state, each floor once per turn,
    //you may discard an open tomb door.
    public class DiscardDoorEffectController : EffectController
    {
        /// <summary>
        /// True only between opening the door selection and its callback; the discard response
        /// clears it.
        /// </summary>
        private bool IsInEffect { get; set; }

        /// <summary>
        /// Makes the once-per-floor limit apply to this effect.
        /// </summary>
        public override bool IsEffectLimitedByFloor
        {
            get
            {
                return true;
            }
        }

        public DiscardDoorEffectController(GameController gameController, Effect effect) : base(gameController, effect)
        {
        }

        public override void StartGame()
        {
            base.StartGame();
            AddToSpecialSkillActivationList();
        }

        public override bool CanBeActivatedNow()
        {
            // All four conditions must hold, so a pending choice, an earlier use this floor, the
            // wrong state or zero open doors each disable the skill.
            if ((!IsInEffect) && 
                (!HasSkillBeenUsedThisFloor(OwnerSkillController)) && 
                (IsCurrentState(StateType.ChooseDungeonOption)) &&
                (NumberOfOpenDoorsInDoorArea > 0))
            {
                return true;
            }
            return false;
        }

        public override void DoEffect()
        {
            IEnumerable<EncounterCardController> doors = GameController.OpenDoorsInDoorArea;
            // One open door needs no choice, so the selection prompt is skipped and IsInEffect is
            // never set.
            if (doors.Count() == 1)
            {
                DiscardDoorResponse(doors.First());
            }
            else
            {
                // Set before prompting so CanBeActivatedNow refuses a second activation until the
                // chosen door is discarded.
                IsInEffect = true;
                ActivateSelectCard(doors.Select(ecc => (CardController)ecc), SelectCardsReason.DiscardingDoor,
                        (SelectCardActivation a) =>
                        {
                            DiscardDoorResponse(a.SelectedCard.ToEncounter());
                        },
                        null, null, true);
            }
        }

        private void DiscardDoorResponse(EncounterCardController door)
        {
            IsInEffect = false;
            MoveCard(door, Discard);
        }
    }
}
