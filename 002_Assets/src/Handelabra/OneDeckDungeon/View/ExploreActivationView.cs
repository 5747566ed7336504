/*
 * Routes an explore activation to the exploration panel. Activate configures a callback that
 * proceeds with no extra information, Deactivate resets the panel, and SetEnabled asks it to
 * refresh from the activation.
 */
using UnityEngine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class ExploreActivationView : ActivationView
    {
        public ExplorationPanel ExplorationPanel;

        public override void Activate(Activation activation)
        {
            ExplorationPanel.ConfigureWithExploreActivation(activation as ExploreActivation, delegate
            {
                ProceedWithActivation(activation);
            });
        }

        public override bool Deactivate(Activation activation)
        {
            ExplorationPanel.Deactivate(activation as ExploreActivation);
            return true;
        }

        public override void SetEnabled(Activation activation, bool enabled)
        {
            ExplorationPanel.UpdateActivationEnabled(activation as ExploreActivation);
        }
    }
}
