/*
 * An activation that lets the heroes continue past a decision point, stored with the
 * ContinueReason shown in both string forms. When chosen, DoActivation clears the other
 * non-persistent activations, except when its source is an effect controller or an action. It then
 * tries to remove itself. From construction until it removes itself, DeactivateSelf runs on every
 * deactivation the game controller reports. It takes itself out once no other non-persistent
 * activation is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine
{
	public class ContinueActivation : Activation
	{
		#region Constructors

        public ContinueActivation(
            GameController gameController, 
            BaseController source, 
            IEnumerable<HeroCardController> decisionMakers, 
            ContinueReason continueReason, 
            Action<Activation> response = null
        ) 
            : base(gameController, source, decisionMakers, response, false, true, null)
        {
            // Subscribing here means each later deactivation re-checks whether this continue is
            // the last thing left; the handler is only removed at the point this instance
            // deactivates itself.
            GameController.OnDeactivationInvoker += DeactivateSelf;
            ContinueReason = continueReason;
        }
       
        #endregion
        #region Public Methods
       
        public override void DoActivation()
        {
            // deactivate all other activations...UNLESS the ContinueActivation was created by an effect controller
            // That is because effect controllers will deactivate their own when their action (the one that created the ContinueActivation) is done
            if (Source == null || (!Source.IsEffectController && !Source.IsAction))
            {
                // The predicate spares every ContinueActivation and every persistent activation,
                // so those survive the sweep.
                GameController.DeactivateAll(a => !(a is ContinueActivation) && !a.IsPersistent);
            }

            DeactivateSelf();
        }

        // only deactivates itself if there are no other activations
        private void DeactivateSelf(Activation activation)
        {
            // During StartOfRound any other activation, persistent or not, keeps the continue
            // alive; in other states only non-persistent ones count.
            var skipContinueActivation = IsCurrentState(StateType.StartOfRound) && GameController.CurrentActivations.Where(a => a != this).Count() > 0;

            // The event for this instance's own deactivation is ignored. Example: if two
            // persistent activations remain and nothing else, the count of non-persistent others
            // is 0, so the continue removes itself.
            if (!object.ReferenceEquals(activation, this) && !skipContinueActivation && GameController.CurrentActivations.Where(a => !a.IsPersistent && a != this).Count() == 0)
            {
                // The handler is detached before deactivating, so this instance gets no further
                // deactivation callbacks.
                GameController.OnDeactivationInvoker -= DeactivateSelf;
                GameController.Deactivate(this);
            }
        }

        #endregion

        #region Properties

        public ContinueReason ContinueReason { get; private set; }

		#endregion
		#region Overrided Methods

		public override string ToString()
		{
			return "[ContinueActivation: Continue (" + ContinueReason + ")...]";
		}

		public override string ToFriendlyString()
		{
			return "Continue (" + ContinueReason + ")...";
		}

		#endregion
	}
}
