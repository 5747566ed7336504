/*
 * Base view for one kind of activation. Subclasses override Activate, Deactivate, UpdateDisplay
 * and SetEnabled. ProceedWithActivation notifies the GameViewController before and after calling
 * activation.Proceed().
 */
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class ActivationView : MonoBehaviour
    {
        /// <summary>
        /// ActivationViewFactory assigns this on every lookup, so it is set before
        /// ProceedWithActivation runs.
        /// </summary>
        [System.NonSerialized]
        public GameViewController GameViewController;

        public virtual void Activate(Activation activation)
        {
        }

        public virtual bool Deactivate(Activation activation)
        {
            return true;
        }

        public virtual void UpdateDisplay(Activation activation)
        {
        }

        public virtual void SetEnabled(Activation activation, bool enabled)
        {
            Debug.LogWarning("Unhandled SetEnabled: " + activation);
        }

        public void ProceedWithActivation(Activation activation)
        {
            GameViewController.WillProceedWithActivation(activation);
            activation.Proceed();
            GameViewController.ProceededWithActivation(activation);
        }
    }
}
