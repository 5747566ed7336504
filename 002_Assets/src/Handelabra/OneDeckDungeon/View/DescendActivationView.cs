/*
 * Presents the descend step. The exploration panel is shown and filled from the game controller,
 * and the hourglass view gets a callback that proceeds with the activation, all over a dimmed
 * screen. Deactivate resets the hourglass and hides the dimming but leaves the exploration panel
 * active. SetEnabled lets the hourglass refresh from the activation.
 */
using UnityEngine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class DescendActivationView : ActivationView
    {
        public ExplorationPanel ExplorationPanel;
        public HourglassView HourglassView;
        public DimmingPanel DimmingPanel;

        public override void Activate(Activation activation)
        {
            ExplorationPanel.gameObject.SetActive(true);
            ExplorationPanel.ConfigureWithGame(activation.GameController);

            DescendActivation descend = activation as DescendActivation;
            HourglassView.ConfigureWithDescendActivation(descend, delegate
            {
                ProceedWithActivation(activation);
            });

            DimmingPanel.Show(true);
        }

        public override bool Deactivate(Activation activation)
        {
            HourglassView.Deactivate(activation as DescendActivation);
            DimmingPanel.Hide(true);
            return true;
        }

        public override void SetEnabled(Activation activation, bool enabled)
        {
            HourglassView.UpdateActivationEnabled(activation as DescendActivation);
        }
    }
}
