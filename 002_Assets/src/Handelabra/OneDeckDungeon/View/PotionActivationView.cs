/*
 * Drives a potion's skill view during its activation and decides whether the potion is shown as a
 * modal: screen dimmed and the view's canvas sorted on its own. The modal test is recomputed from
 * the current game state on each call rather than stored. UpdateDisplay treats the canvas's
 * overrideSorting flag as the record of whether the modal is showing and switches it on or off
 * when the state changes.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class PotionActivationView : ActivationView
    {
        public PotionPanel PotionPanel;
        public DimmingPanel DimmingPanel;

        public override void Activate(Activation activation)
        {
            PotionActivation potion = activation as PotionActivation;
            SkillView view = PotionPanel.FindPotionView(potion.PotionController);
            // If no view is found for this potion, no callback is set and no modal is shown.
            if (view != null)
            {
                view.ConfigureWithActivation(activation, delegate
                {
                    ProceedWithActivation(activation);
                });

                if (ShouldShowModal(potion))
                {
                    DimmingPanel.Show(true);
                    view.Canvas.overrideSorting = true;
                }
            }
        }

        /// <summary>
        /// Modal only for Invisibility outside StartOfFloor and for Healing during
        /// SufferConsequences. For example, Healing at StartOfFloor is not modal, and Invisibility
        /// during SufferConsequences is.
        /// </summary>
        bool ShouldShowModal(PotionActivation potion)
        {
            string identifier = potion.PotionController.Identifier;
            StateType currentState = potion.GameController.CurrentStateController.StateType;
            return (identifier == "Invisibility" && currentState != StateType.StartOfFloor) || (identifier == "Healing" && currentState == StateType.SufferConsequences);
        }

        public override bool Deactivate(Activation activation)
        {
            PotionActivation potion = activation as PotionActivation;
            SkillView view = PotionPanel.FindPotionView(potion.PotionController);
            view.CancelActivation(potion);

            if (ShouldShowModal(potion))
            {
                DimmingPanel.Hide(true);
                view.Canvas.overrideSorting = false;
            }
            
            return true;
        }

        public override void SetEnabled(Activation activation, bool enabled)
        {
            PotionActivation potion = activation as PotionActivation;
            SkillView view = PotionPanel.FindPotionView(potion.PotionController);
            view.SetActivationEnabled(activation, enabled, null);
        }

        public override void UpdateDisplay(Activation activation)
        {
            PotionActivation potion = activation as PotionActivation;
            SkillView view = PotionPanel.FindPotionView(potion.PotionController);

            bool shouldShowModal = ShouldShowModal(potion);

            // Acting only when the sorting flag and the test disagree means repeated calls do not
            // show or hide the dimming a second time.
            if (shouldShowModal && !view.Canvas.overrideSorting)
            {
                DimmingPanel.Show(true);
                view.Canvas.overrideSorting = true;
            }
            else if (!shouldShowModal && view.Canvas.overrideSorting)
            {
                DimmingPanel.Hide(true);
                view.Canvas.overrideSorting = false;
            }
        }
    }
}
