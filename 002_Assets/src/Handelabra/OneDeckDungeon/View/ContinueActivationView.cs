/*
 * Drives the single Continue button for the current ContinueActivation, and sets its label from
 * the ContinueReason. Activate builds a click callback, adds it to the button, and stores it per
 * activation. SetEnabled can then detach and reattach it, and Deactivate removes it for good. When
 * dice placement ends with the ConfirmEndEncounter preference on (default true), the callback may
 * show a warning and let ConfirmEndButton do the proceeding instead. Otherwise it plays an
 * end-of-encounter effect and proceeds.
 */
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class ContinueActivationView : ActivationView
    {
        public Button ContinueButton;
        public TextMeshProUGUI ContinueButtonLabel;
        public GameObject EndEncounterWarning;
        public Button ConfirmEndButton;
        public DimmingPanel DimmingPanel;

        /// <summary>
        /// RemoveListener needs the same delegate instance that was added, so each activation's
        /// listener is kept here.
        /// </summary>
        [System.NonSerialized]
        private Dictionary<ContinueActivation, UnityAction> _callbacks = new Dictionary<ContinueActivation, UnityAction>();

        public override void Activate(Activation activation)
        {
            ContinueActivation ca = activation as ContinueActivation;
            ContinueButton.gameObject.SetActive(true);
            UpdateButtonLabel(ca);
            // A disabled activation still gets its button shown and its callback attached, but the
            // button is not interactable.
            ContinueButton.interactable = activation.IsEnabled;
            UnityAction callback = () => 
            {
                Debug.Log("Continue button clicked for " + ca);
                bool shouldStop = false;
                // The warning check runs only when the preview shows some time, wounds, skulls or
                // poison still to be suffered.
                if(ca.ContinueReason == ContinueReason.FinishedPlacingDice && PlayerPrefsX.GetBool("ConfirmEndEncounter", true))
                {
                    GameController gc = ca.GameController;
                    ConsequencesPreview cp = gc.GetCurrentConsequences(true);
                    if(cp.TotalTimeFromBoxesAndEffects > 0 || cp.TotalWoundsFromBoxesAndEffects > 0 || cp.TotalSkullsFromBoxesAndEffects > 0 || cp.TotalPoisonFromBoxesAndEffects > 0)
                    {
                        // Warns when an uncovered box could still be filled. A single box needs
                        // any placeable die. A multi box needs the placeable dice values plus its
                        // current total to reach BoxValue. For example, BoxValue 10 with 4 placed
                        // and placeable dice of 3 and 4 gives 11 ≥ 10, so the warning shows.
                        foreach(ChallengeBoxController box in gc.ActiveChallengeBoxesForCurrentChallenge.Where(b => !b.IsFullyCovered))
                        {                            
                            if(!box.IsMultiBox && gc.DiceInDicePools.Any(d => gc.CanDieBePlacedInChallengeBox(d, box)))
                            {
                                shouldStop = true;        
                                break;           
                            }
                            else if(box.IsMultiBox)
                            {
                                var usableDice = gc.DiceInDicePools.Where(d => gc.CanDieBePlacedInChallengeBox(d, box));
                                // Dice without a current value count as 0.
                                int currentDieValue = usableDice.Sum(d => d.CurrentValue ?? 0);
                                if(box.BoxValue != null && (currentDieValue + box.TotalDiceValue >= box.BoxValue))
                                {
                                    shouldStop = true;           
                                    break;        
                                }
                            }
                        }
                    }
                }
                if(shouldStop)
                {
                    EndEncounterWarning.SetActive(true);
                    // Listeners are cleared before adding and again inside the handler, so
                    // repeated Continue clicks leave only one confirm handler.
                    ConfirmEndButton.onClick.RemoveAllListeners();
                    ConfirmEndButton.onClick.AddListener(() => {EffectsHelper.PlayEffect("EndEncounter"); ConfirmEndButton.onClick.RemoveAllListeners(); EndEncounterWarning.SetActive(false); ProceedWithActivation(activation); });
                }
                else
                {   
                    // The callback removes itself before proceeding, so a further click on the
                    // button does nothing.
                    RemoveCallback(ca, true);
                    if(ca.ContinueReason == ContinueReason.FinishedPlacingDice)
                    {
                        ConsequencesPreview cp = activation.GameController.GetCurrentConsequences(true);
                        // The perfect effect plays when wounds, time and poison sum to zero;
                        // skulls are not counted here.
                        if(cp.TotalWoundsFromBoxesAndEffects + cp.TotalTimeFromBoxesAndEffects + cp.TotalPoisonFromBoxesAndEffects == 0)
                            EffectsHelper.PlayEffect("EndEncounterPerfect");
                        else
                            EffectsHelper.PlayEffect("EndEncounter");
                    }
                    ProceedWithActivation(activation); 
                }
            };
            ContinueButton.onClick.AddListener(callback);
            _callbacks[ca] = callback;
            // Only the potion-skip case refreshes every activation view's display after the button
            // appears.
            if(ca.ContinueReason == ContinueReason.SkipUsePotion)
                GameViewController.UpdateActivationViewDisplays();
        }

        public override bool Deactivate(Activation activation)
        {
            var ca = activation as ContinueActivation;
            ContinueButton.gameObject.SetActive(false);
            RemoveCallback(ca, true);
            return true;
        }

        /// <summary>
        /// With permanently false, the listener is detached but kept so SetEnabled(true) can
        /// reattach it. With true, it is also forgotten.
        /// </summary>
        private void RemoveCallback(ContinueActivation ca, bool permanently)
        {
            if(_callbacks.ContainsKey(ca))
            {
                UnityAction callback = _callbacks[ca];
                ContinueButton.onClick.RemoveListener(callback);
                if(permanently)
                    _callbacks.Remove(ca);
            }
        }

        public override void SetEnabled(Activation activation, bool enabled)
        {
            var ca = activation as ContinueActivation;
            ContinueButton.interactable = enabled;
            if(enabled)
            {
                ContinueButton.gameObject.SetActive(true);
                UpdateButtonLabel(activation as ContinueActivation);
                // Nothing is reattached once the callback has removed itself or Deactivate has
                // run.
                if(_callbacks.ContainsKey(ca))
                    ContinueButton.onClick.AddListener(_callbacks[ca]);
            }
            else
                RemoveCallback(ca, false);
        }

        private void UpdateButtonLabel(ContinueActivation activation)
        {
            // "Skip" is the label for any reason not handled in the switch.
            string text = "Skip";
            GameController gc = activation.GameController;
            switch(activation.ContinueReason)
            {
                case(ContinueReason.FinishedPlacingDice):
                    // Boss challenges end a round rather than the encounter.
                    text = gc.IsCurrentChallengeBoss() ? "End Round" : "End Encounter";
                break;
                case(ContinueReason.SkipAddingDoor):
                    text = "Don't Add Door";
                break;
                case(ContinueReason.SkipConvertExperienceToPotion):
                    text = "Don't Convert XP to Potion";
                break;
                case(ContinueReason.SkipDescend):
                    text = string.Format("Stay on Floor {0}", gc.DungeonCardController.CurrentFloorNumber);
                break;
                case(ContinueReason.SkipUseHeroicFeat):
                    text = "Skip Heroic Feat";
                break;
                case(ContinueReason.SkipUsePotion):
                    text = "Don't Use Potion";
                break;
            }
            ContinueButtonLabel.text = text;
        }
    }
}
