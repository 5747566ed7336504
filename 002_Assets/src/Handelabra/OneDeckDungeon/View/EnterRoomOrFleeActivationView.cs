/*
 * Asks whether to enter the current room or flee, using the encounter panel. The panel's callback
 * supplies a bool, which GiveInfo hands to the activation before it proceeds, so the engine has
 * the answer when it resumes. Deactivate and SetEnabled pass the activation back to the panel to
 * reset or refresh it.
 */
using UnityEngine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class EnterRoomOrFleeActivationView : ActivationView
    {
        public EncounterPanel EncounterPanel;

        public override void Activate(Activation activation)
        {
            EnterRoomOrFleeActivation enterOrFlee = activation as EnterRoomOrFleeActivation;

            EncounterPanel.ConfigureWithActivation(enterOrFlee, delegate(bool enter)
            {
                enterOrFlee.GiveInfo(enter);

                ProceedWithActivation(enterOrFlee);
            });
        }

        public override bool Deactivate(Activation activation)
        {
            EncounterPanel.Deactivate(activation as EnterRoomOrFleeActivation);
            return true;
        }

        public override void SetEnabled(Activation activation, bool enabled)
        {
            EncounterPanel.UpdateActivationEnabled(activation as EnterRoomOrFleeActivation);
        }
    }
}
