/*
 * Lets the player turn experience into a potion through the level panel while the screen is
 * dimmed. Activate configures the panel with a callback that proceeds with the activation.
 * Deactivate resets the panel and hides the dimming.
 */
using UnityEngine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class ConvertExperienceToPotionActivationView : ActivationView
    {
        public LevelPanel LevelPanel;
        public DimmingPanel DimmingPanel;

        public override void Activate(Activation activation)
        {
            ConvertExperienceToPotionActivation convert = activation as ConvertExperienceToPotionActivation;

            LevelPanel.ConfigureWithActivation(convert, delegate
            {
                ProceedWithActivation(activation);
            });

            DimmingPanel.Show(true);
        }

        public override bool Deactivate(Activation activation)
        {
            LevelPanel.Deactivate();
            DimmingPanel.Hide(true);
            return true;
        }

        public override void SetEnabled(Activation activation, bool enabled)
        {
            // The panel reads the enabled state from the activation itself rather than from the
            // enabled argument.
            LevelPanel.UpdateActivationEnabled(activation as ConvertExperienceToPotionActivation);
        }
    }
}
