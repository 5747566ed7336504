/*
 * Lets the player pick one of a peril's options, each shown by its own view inside the encounter
 * card's challenge view. Activate walks every option choice, gives each view it finds a callback,
 * and dims the screen. Deactivate clears the same views and undims, and SetEnabled refreshes them.
 * Any option whose view lookup returns null is skipped in all three passes.
 */
using System;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class PerilOptionsActivationView : ActivationView
    {
        public EncounterPanel EncounterPanel;
        public DimmingPanel DimmingPanel;

        public override void Activate(Activation activation)
        {
            PerilOptionsActivation peril = activation as PerilOptionsActivation;
            foreach (PerilOptionController option in peril.PerilOptionChoices)
            {
                PerilOptionView view = EncounterPanel.CardView.ChallengeView.FindPerilOptionView(option);
                // A missing view is skipped and gets no callback.
                if (view != null)
                {
                    view.ConfigureWithActivation(peril, delegate(PerilOptionController choice)
                    {
                        // The engine is given the position of the chosen option in
                        // PerilOptionChoices, not the controller; with choices [A, B, C], picking
                        // C gives 2. IndexOf returns a nullable value, and reading Value requires
                        // the choice to be in the list.
                        peril.GiveInfo(peril.PerilOptionChoices.IndexOf(choice).Value);

                        ProceedWithActivation(peril);
                    });
                }
            }

            DimmingPanel.Show(true);
        }

        public override bool Deactivate(Activation activation)
        {
            PerilOptionsActivation peril = activation as PerilOptionsActivation;
            foreach (PerilOptionController option in peril.PerilOptionChoices)
            {
                PerilOptionView view = EncounterPanel.CardView.ChallengeView.FindPerilOptionView(option);
                if (view != null)
                {
                    view.ClearActivation();
                }
            }

            DimmingPanel.Hide(true);
            return true;
        }

        public override void SetEnabled(Activation activation, bool enabled)
        {
            PerilOptionsActivation peril = activation as PerilOptionsActivation;
            foreach (PerilOptionController option in peril.PerilOptionChoices)
            {
                PerilOptionView view = EncounterPanel.CardView.ChallengeView.FindPerilOptionView(option);
                if (view != null)
                {
                    view.UpdateActivationEnabled(peril);
                }
            }
        }
    }
}
