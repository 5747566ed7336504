/*
 * A game action that enables or disables a batch of activations on behalf of a source object and
 * records which ones actually changed. The constructor copies the requested activations. DoAction
 * calls SetEnabled on each one and keeps in ActivationsBeingSet only those whose IsEnabled
 * flipped. That list drives the friendly text, ToString and whether views are notified, so an
 * action that changed nothing is not shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SetActivationsEnabledAction : GameAction
    {
        /// <summary>
        /// This list is filled only by DoAction, so ActivationsBeingSet is empty before the action
        /// runs.
        /// </summary>
        private List<Activation> _activationsBeingSet;



        public object SourceObject { get; private set; }

        /// <summary>
        /// These are the Activations intended to be set.
        /// </summary>
        public IEnumerable<Activation> ActivationsBeingModified { get; private set; }

        /// <summary>
        /// These are the Activations that actually changed. They didn't change if they were already enabled or disabled.
        /// </summary>
        public IEnumerable<Activation> ActivationsBeingSet { get { return _activationsBeingSet; } }

        public bool SetEnabled { get; private set; }

        public bool IsSilent { get; private set; }

        #region Constructors

        public SetActivationsEnabledAction(GameController gameController, Game game, BaseController source, object sourceObject, IEnumerable<Activation> activations, bool setEnabled, bool isSilent)
            : base(gameController, game, source)
        {
            this.SourceObject = sourceObject;
            // ToList takes a snapshot, so later changes to the caller's sequence do not change
            // which activations are processed.
            this.ActivationsBeingModified = activations.ToList();
            this.SetEnabled = setEnabled;
            this.IsSilent = isSilent;

            this._activationsBeingSet = new List<Activation>();
        }

        #endregion Constructors


        public override void DoAction()
        {
            foreach (Activation activation in ActivationsBeingModified)
            {
                // The state is recorded before the call so DoAction can tell whether SetEnabled
                // actually flipped it.
                bool activationUsedToBeEnabled = activation.IsEnabled;

                activation.SetEnabled(SourceObject, SetEnabled, IsSilent);

                if (activationUsedToBeEnabled != activation.IsEnabled)
                {
                    //only put this activation in the _activationsBeingSet list if its enabled state actually changed.
                    _activationsBeingSet.Add(activation);
                }
            }
        }

        public override string ToFriendlyString()
        {
            if (this.SetEnabled)
            {
                return ActivationsBeingSet.Select(s => "ENABLED: " + s.ToFriendlyString() + "\n\t").ToCommaList(false);
            }
            else
            {
                return ActivationsBeingSet.Select(s => "DISABLED: " + s.ToFriendlyString() + "\n\t").ToCommaList(false);
            }
        }

        public override bool ShouldNotifyView()
        {
            // No view is notified when nothing changed, for example when disabling activations
            // that were all already disabled.
            if (ActivationsBeingSet.Count() < 1)
            {
                return false;
            }
            else
            {
                return base.ShouldNotifyView();
            }
        }

        public override string ToString()
        {
            return string.Format("[SetActivationsEnabledAction: ActivationsBeingSet={0}, SetEnabled={1}, Source={2}]", ActivationsBeingSet.ToCommaList(false), SetEnabled, Source);
        }
    }
}
