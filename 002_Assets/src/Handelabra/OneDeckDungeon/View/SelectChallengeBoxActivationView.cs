/*
 * Lets the player choose one of several challenge boxes. Each box in ChallengeBoxChoices is looked
 * up as a view through the game view controller and given a callback that hands the chosen box to
 * the activation and proceeds. Deactivate walks the same choices and resets each view it finds.
 * Boxes with no view are skipped in both passes.
 */
using UnityEngine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class SelectChallengeBoxActivationView : ActivationView
    {
        public EncounterPanel EncounterPanel;
        public BossFightPanel BossFightPanel;

        public override void Activate(Activation activation)
        {
            SelectChallengeBoxActivation selectChallenge = activation as SelectChallengeBoxActivation;

            foreach (ChallengeBoxController box in selectChallenge.ChallengeBoxChoices)
            {
                ChallengeBoxView view = GameViewController.FindChallengeBoxView(box);

                if (view != null)
                {
                    view.ConfigureWithActivation(selectChallenge, delegate(ChallengeBoxController chosenBox)
                    {
                        // The box itself is given to the engine, not its index as with peril
                        // options.
                        selectChallenge.GiveInfo(chosenBox);

                        ProceedWithActivation(selectChallenge);
                    });
                }
            }
        }

        public override bool Deactivate(Activation activation)
        {
            SelectChallengeBoxActivation selectChallenge = activation as SelectChallengeBoxActivation;

            foreach (ChallengeBoxController box in selectChallenge.ChallengeBoxChoices)
            {
                ChallengeBoxView view = GameViewController.FindChallengeBoxView(box);

                if (view != null)
                {
                    view.Deactivate(selectChallenge);
                }
            }

            return true;
        }
    }
}
