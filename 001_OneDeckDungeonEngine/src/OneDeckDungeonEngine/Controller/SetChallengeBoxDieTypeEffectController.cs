/*
 * Recolors one challenge box of the current challenge until the encounter or round ends. The
 * player picks a box, then a new die type from strength, agility and magic minus the box's current
 * type. The box and the die type from its definition are stored as properties, the new type is
 * applied, and dice no longer valid in that box are sent back to dice pools. If the armor boxes
 * are then not all covered, every unlocked die in non-armor boxes is sent back too. On the change
 * into end of encounter or end of round the defined type is restored and watching stops.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    //ACTIVE SKILL -- SORCERY:
    //Until you use this heroic feat again or
    //until the end of the round,
    //one hero strength/agility/magic box is
    //considered to be a magic/strength/agility box.
    //If this was an armor strength box, that's fine,
    //but attacks still do not damage the armor strength box.
    //Discard any dice that are now in an invalid box.
    public class SetChallengeBoxDieTypeEffectController : EffectController
    {
        /// <summary>
        /// Property-bag backed so it is kept with the effect's stored state; null when no recolor
        /// is in force.
        /// </summary>
        private ChallengeBoxController SelectedChallengeBox
        {
            get
            {
                return GetPropertyActiveChallengeBoxController("SelectedChallengeBox");
            }

            set
            {
                SetPropertyChallengeBoxController("SelectedChallengeBox", value);
            }
        }

        /// <summary>
        /// Die type from the box definition, restored at the end; null when nothing is pending.
        /// </summary>
        private DieType? OriginalChallengeBoxDieType
        {
            get
            {
                return GetPropertyDieType("OriginalChallengeBoxDieType");
            }
            set
            {
                SetPropertyDieType("OriginalChallengeBoxDieType", value);
            }
        }

        public SetChallengeBoxDieTypeEffectController(GameController gameController, Effect effect) : base(gameController, effect)
        {            
        }

        public override void DoEffect()
        {
            // Any active box of the current challenge may be picked, with no limit on which heroes
            // may choose.
            ActivateSelectChallengeBox(ActiveChallengeBoxesForCurrentChallenge, delegate (SelectChallengeBoxActivation a)
            {
                SelectColorResponse(a);
            },
            SelectChallengeBoxReason.ChangeBoxColor, null);
        }

        private void SelectColorResponse(SelectChallengeBoxActivation activation)
        {
            ChallengeBoxController selectedChallengeBox = activation.SelectedChallengeBox;
            // Only boxes with a die type can be recolored.
            if (selectedChallengeBox.DieType.HasValue)
            {
                List<DieType> availableTypes = new List<DieType>(){
                            DieType.Strength,
                            DieType.Agility,
                            DieType.Magic};
                // The box's own type is removed so the player must pick a different colour; a type
                // outside the three leaves all three offered.
                if (availableTypes.Contains(selectedChallengeBox.DieType.Value))
                {
                    availableTypes.Remove(selectedChallengeBox.DieType.Value);
                }                
                ActivateSelectDieType(availableTypes, delegate (SelectDieTypeActivation a)
                {
                    ChangeBoxColorResponse(selectedChallengeBox, a);
                },
                OwnerHeroCardController.ToEnumerable(),
                SelectDieTypeReason.ChangeBoxColor,
                OwnerHeroCardController);
            }
            else
            {
                Log.Warning("ChangeChallengeBoxEffectController.SelectColorResponse(): Not yet implemented.");
            }
        }

        private void ChangeBoxColorResponse(ChallengeBoxController box, SelectDieTypeActivation activation)
        {
            if (box != null)
            {
                DieType? selectedDieType = activation.SelectedDieType;
                if (selectedDieType.HasValue)
                {
                    // Watching starts only after a type is chosen, so the restore in AfterAction
                    // is armed only once a change is applied.
                    StartWatchingActions();
                    SelectedChallengeBox = box;
                    // Read from the definition, not the box's current type, so the restore returns
                    // to the defined type even if the box was recolored before.
                    OriginalChallengeBoxDieType = ((ChallengeBox)box.BaseModel).ChallengeBoxDefinition.DieType;
                    SetChallengeBoxDieType(box, selectedDieType);
                    // Materialized before moving, so taking dice out of the box does not alter the
                    // sequence being walked.
                    List<Die> kickUsOut = box.Dice.Where(d => IsValidDieTypeForChallengeBox(d, box) == false).ToList();
                    KickOutDice(kickUsOut);                    
                    // If recoloring leaves an armor box uncovered, unlocked dice in every
                    // non-armor box are sent back; dice locked by an effect stay.
                    if (!AreAllArmorBoxesCovered())
                    {
                        kickUsOut = ActiveChallengeBoxesForCurrentChallenge.Where(cbc => !cbc.IsArmor)
                            .SelectMany(cbc => cbc.Dice).Where(d => !d.IsLockedByEffect).ToList();
                        KickOutDice(kickUsOut);
                    }
                }
            }
        }

        /// <summary>
        /// Each die goes to the dice pool of the hero card that owns it.
        /// </summary>
        private void KickOutDice(IEnumerable<Die> kickUsOut)
        {
            foreach (Die die in kickUsOut)
            {
                if (die.OwnerHeroCard != null)
                {
                    MoveDie(die, FindLocationController(die.OwnerHeroCard.DicePool), MoveDieReason.Effect);
                }
                else
                {
                    // A die without an owning hero card falls back to the one-player hero's dice
                    // pool.
                    Log.Warning("SetChallengeBoxDieType.ChangeBoxColorResponse() had to kick out a die, but it didn't have an OwnerHeroCard, so it moved it to 1P's dice pool.");
                    MoveDie(die, OnePlayerHero.DicePool, MoveDieReason.Effect);
                }
            }
        }

        public override void AfterAction(GameAction action)
        {
            // Both end of encounter and end of round end the recolor.
            if (IsChangeStateAction(action, a => a.ToStateController.IsStateType(StateType.EndOfEncounter)
                || a.ToStateController.IsStateType(StateType.EndOfRound)))
            {
                // Restoring needs both the box and its original type; if either is missing,
                // nothing is reset and watching continues.
                if (SelectedChallengeBox != null && OriginalChallengeBoxDieType != null)
                {
                    SetChallengeBoxDieType(SelectedChallengeBox, OriginalChallengeBoxDieType);
                    SelectedChallengeBox = null;
                    OriginalChallengeBoxDieType = null;
                    StopWatchingActions();
                }
            }
        }
    }
}
