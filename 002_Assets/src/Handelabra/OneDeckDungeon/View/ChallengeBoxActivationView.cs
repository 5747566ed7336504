/*
 * Links a challenge box activation to its on-screen ChallengeBoxView. While the activation is
 * enabled, the box observes the active dice boxes. Placing or removing a die updates the
 * activation and proceeds it at once. Activate also shows the return-dice button. Deactivate and
 * SetEnabled(false) stop the observation, and SetEnabled(true) restarts it. A missing box view
 * only logs a warning in Activate and is skipped elsewhere.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class ChallengeBoxActivationView : ActivationView
    {
        public override void Activate(Activation activation)
        {
            ChallengeBoxActivation cba = activation as ChallengeBoxActivation;
            ChallengeBoxView cbv = GameViewController.FindChallengeBoxView(cba.ChallengeBoxController);
            if(cbv != null)
            {
                // A disabled activation still gets its box configured, but the box does not
                // observe dice boxes until SetEnabled(true).
                if(cba.IsEnabled)
                    cbv.ObserveDiceBoxes(GameViewController.ActiveDiceBoxes.Values);
                // Every single die placed or removed proceeds the activation immediately, so each
                // die move is its own step.
                cbv.ConfigureWithActivation(cba, 
                    (placedDie) => { cba.PlaceDie(placedDie); ProceedWithActivation(cba); },
                   (removedDie) => { cba.RemoveDie(removedDie); ProceedWithActivation(cba); });
                // The return-dice button is shown only when the box view was found.
                Button returnDiceButton = GameViewController.FindReturnDiceButton();
                if(returnDiceButton != null)
                    returnDiceButton.gameObject.SetActive(true);
            }
            else
                Debug.LogWarning("Could not find challenge box view for " + cba.ChallengeBoxController);                
        }

        public override bool Deactivate(Activation activation)
        {
            ChallengeBoxActivation cba = activation as ChallengeBoxActivation;
            ChallengeBoxView cbv = GameViewController.FindChallengeBoxView(cba.ChallengeBoxController);
            if(cbv != null)
            {
                // Observation stops whether or not the activation was enabled, and the method
                // always reports success.
                cbv.StopObservingDiceBoxes(GameViewController.ActiveDiceBoxes.Values);
            }
            return true;
        }
        
        public override void SetEnabled(Activation activation, bool enabled)
        {
            ChallengeBoxActivation cba = activation as ChallengeBoxActivation;
            ChallengeBoxView cbv = GameViewController.FindChallengeBoxView(cba.ChallengeBoxController);
            if(cbv != null)
            {
                if(enabled)
                    cbv.ObserveDiceBoxes(GameViewController.ActiveDiceBoxes.Values);
                else
                    cbv.StopObservingDiceBoxes(GameViewController.ActiveDiceBoxes.Values);
            }
        }
    }
}
