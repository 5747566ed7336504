using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    // This class is the abstract parent of all activation options, like SelectDiceActivation.
    public abstract class Activation : BaseController
    {
        public int InstanceIdentifier { get; private set; }
        private static int InstanceIdentifierIndex = 1;
        /** Properties **/

        /// <summary>
        /// The controller that caused this activation.
        /// </summary>
        public BaseController Source { get; private set; }

        /// <summary>
        /// The model that represents who or what triggered this activation.
        /// </summary>
        public BaseModel SourceModel
        {
            get
            {
                if (Source == null)
                {
                    return null;
                }
                return Source.BaseModel;
            }
        }

        /// <summary>
        /// If true, this activation lasts across more than one turn.
        /// </summary>
        public bool IsPersistent { get; protected set; }

        /// <summary>
        /// The sources disabling this activation. If the list is empty, nothing is disabling it.
        /// </summary>
        private List<object> _disabled;

        /// <summary>
        /// Who can make decisions when we ask for a choice.
        /// If there are no decision makers, assume all hero card controllers are making decisions.
        /// </summary>
        public IEnumerable<HeroCardController> DecisionMakers { get; private set; }

        /// <summary>
        /// When the View is notified after doing its activation, we'll call each Response back to let them know we're done.
        /// </summary>
        protected List<Action<Activation>> _responses;

        private IEnumerable<BaseController> _sourcesRecursive;

        /** Override methods **/

        /// <summary>
        /// The activation has been added to the Activation Phase.
        /// </summary>
        public virtual void OnActivation()
        {
            // Do nothing, unless a child class implements an event to do something.
        }

        /// <summary>
        /// The activation has been removed from the Activation Phase.
        /// </summary>
        public virtual void OnDeactivation()
        {
            // Do nothing, unless a child class implements an event to do something.
        }


        /** Abstract **/
        public abstract void DoActivation();

        public abstract string ToFriendlyString();

        /** Public Methods **/

        public override BaseModel BaseModel
        {
            get
            {
                if (Source != null)
                {
                    return Source.BaseModel;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the source effect that created the source of this activation, or NULL if one can't be found.
        /// </summary>
        public Effect SourceEffect
        {
            get
            {
                // Walks back through GameAction and Activation sources until an Effect model is
                // found; returns null when the chain ends without one.
                if (SourceModel != null && SourceModel is Effect)
                {
                    return (SourceModel as Effect);
                }
                else if (Source != null)
                {
                    if (Source is GameAction)
                    {
                        return (Source as GameAction).SourceEffect;
                    }
                    else if (Source is Activation)
                    {
                        return (Source as Activation).SourceEffect;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// If the Source is an EffectController, this shortcut provides that controller.
        /// </summary>
        public EffectController SourceEffectController
        {
            get
            {
                if (Source is EffectController)
                {
                    return Source as EffectController;
                }
                return null;
            }
        }

        /// <summary>
        /// Is this activation enabled right now (e.g. the controller won't mark an action with this 
        /// activation as resolved after doing it).
        /// </summary>
        public bool IsEnabled { get; protected set; }
        /// <summary>
        /// Determines if this activation can be activated when IsEnabled is disabled.
        /// </summary>
        public bool AllowIfDisabled { get; set; }

        protected string SourceString
        {
            get
            {
                if (Source == null)
                {
                    // A null Source means the activation came from the GameController itself.
                    return "GameController";
                }
                return Source.ToString();
            }
        }

        /// <summary>
        /// Is this controlling a watcher? If so, it needs to preempt some other effects.
        /// </summary>
        public bool IsWatchingActions { get; private set; }
        public bool IsOptional { get; private set; }

        public Func<Activation, bool> DoNotDisable { get; private set; }

        private RevealInformationType? _revealedInformationType;

        /// <summary>
        /// If not null, this Activation event reveals information to the viewing player.
        /// </summary>
        public virtual RevealInformationType? RevealedInformationType
        {
            get
            {
                return _revealedInformationType;
            }
            protected set
            {
                _revealedInformationType = value;
            }
        }



        /** Constructors **/
        public Activation(GameController gameController, BaseController source, IEnumerable<HeroCardController> decisionMakers, Action<Activation> response = null, bool isPersistent = false, bool isOptional = true, Func<Activation, bool> doNotDisable = null)
            : base(gameController)
        {
            // The counter is static, so identifiers are unique across every activation created in
            // the process, starting at 1; nothing here resets it between games.
            InstanceIdentifier = InstanceIdentifierIndex++;

            Source = source;
            IsPersistent = isPersistent;
            if (decisionMakers == null)
            {
                // A null list means every hero may decide, not none.
                DecisionMakers = this.GameController.HeroCardControllers;
            }
            else
            {
                DecisionMakers = decisionMakers;
            }
            // _disabled must exist before ShouldBeEnabledNow runs at the end of this constructor,
            // since that call reads it.
            _disabled = new List<object>();
            _responses = new List<Action<Activation>>();
            if (response != null)
            {
                AddResponse(response);
            }
            IsWatchingActions = false;

            IsOptional = isOptional;
            if (doNotDisable == null)
            {
                // Default predicate: no activation is exempt from being disabled.
                doNotDisable = delegate { return false; };
            }
            DoNotDisable = doNotDisable;

            // ShouldBeEnabledNow is virtual, so an override runs here before any derived
            // constructor body; it must not rely on fields a subclass sets in its own constructor.
            IsEnabled = ShouldBeEnabledNow();
        }




        /// <summary>
        /// The view will call Proceed() when the player wants to do the activation option.
        /// </summary>
        /// <returns></returns>
        public void Proceed()
        {
            // Will something happen when we call DoActivation(), aka is this activation enabled or allowed while disabled?
            if (IsEnabled || AllowIfDisabled)
            {
                // Responses and CheckForResolvedActions run only after a successful DoActivation,
                // but AfterActivationProceeds below is called whether or not the activation was
                // enabled.
                DoActivation();
                // Notify the View that this activation has happened.
                // We make a copy of the responses in case the response causes the controller to create another activation that responds to the activation being done (ick).
                foreach (var response in this._responses.ToList())
                {
                    response.Invoke(this);
                }
                this.GameController.CheckForResolvedActions();
            }
            else
            {
                Log.Warning("View called Proceed() on Activation while it was disabled. Not proceeding. (" + this + ")");
            }

            // After we're done doing an activation, sometimes we need to do something.
            // Since we can't do it by implementing a Response, we'll just tell the GameController we're done proceeding.
            this.GameController.AfterActivationProceeds(this);
        }

        /// <summary>
        /// Returns true if SOMETHING allows this to be enabled AND nothing is causing it to disable. False otherwise.
        /// </summary>
        /// <returns></returns>
        public virtual bool ShouldBeEnabledNow(Func<object, bool> criteria = null)
        {
            if (this.GameController.IsActivationAllowedToBeActivatedOrEnabled(this))
            {
                if (criteria == null)
                {
                    criteria = delegate (object o)
                    {
                        return (o != this.GameController);
                    };
                }

                // By default, entries whose source is the GameController are ignored, so a
                // GameController disable alone does not make this false. Passing criteria replaces
                // that filter. An empty list means enabled, as long as the GameController allows
                // the activation at all.
                return _disabled.Where(criteria).Count() == 0;
            }

            return false;
        }

        /** Other, kind of overridable things **/
        /// <summary>
        /// Called before any action occurs in the GameController.
        /// </summary>
        /// <param name="gameAction"></param>
        public virtual void BeforeAction(GameAction gameAction)
        {
            // Do nothing, unless a child class implements an event to do something.
        }

        /// <summary>
        /// Called after any action occurs in the GameController.
        /// </summary>
        /// <param name="gameAction"></param>
        public virtual void AfterAction(GameAction gameAction)
        {
            // Do nothing, unless a child class implements an event to do something.
        }

        public void WatchActions()
        {
            IsWatchingActions = true;
        }

        /// <summary>
        /// Deactivate self, but just passes the method through to the GameController. Just here for convenience.
        /// </summary>
        public void DeactivateSelf()
        {
            this.GameController.Deactivate(this);
        }

        /// <summary>
        /// enabled=false records the source as one more disabler, except the activation itself,
        /// which is ignored. enabled=true removes one matching entry unless silent; a silent enable
        /// leaves the list unchanged and only recomputes IsEnabled. The list keeps duplicates, so a
        /// source that disabled twice must enable twice before it stops counting.
        /// </summary>
        public void SetEnabled(object source, bool enabled, bool silent)
        {
            if (enabled == false)
            {
                // Add the value.
                if (source != this)
                {
                    _disabled.Add(source);
                }
            }
            else if (silent == false)
            {
                if (_disabled.Contains(source))
                {
                    _disabled.Remove(source);
                }
            }

            IsEnabled = ShouldBeEnabledNow();
        }

        public bool IsDisabledBy(object source)
        {
            return _disabled.Contains(source);
        }

        public void AddResponse(Action<Activation> response)
        {
            _responses.Add(response);
        }

        public override string ToString()
        {
            return string.Format("[" + this.GetType().Name + ": InstanceIdentifier: {0} Source: {1}]", InstanceIdentifier, SourceString);
        }


        /// <summary>
        /// Tests to see if two BaseControllers are the same source, including accounting for all EffectControllers on down.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool IsSameSource(BaseController source)
        {
            // Beyond reference equality, a match is found only when this activation's own Source
            // is an EffectController and the given source is an EffectController above or below it
            // in the same parent/child chain.
            if (Source == source)
            {
                return true;
            }
            if (SourceEffectController != null)
            {
                if (source is EffectController)
                {
                    var effectSource = source as EffectController;
                    if (effectSource.HasChildEffectControllerRecursive(SourceEffectController))
                    {
                        return true;
                    }
                    if (effectSource.HasParentEffectControllerRecursive(SourceEffectController))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns an enumeration containing the BaseController sources for the action, including the controllers for the parent GameAction and parent EffectController.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BaseController> GetSourcesRecursive()
        {
            // Cached on first call. Source is only set in the constructor, so the cached chain
            // stays valid for this activation's lifetime.
            if (_sourcesRecursive == null)
            {
                _sourcesRecursive = FindSourcesRecursive(Source);
            }
            return _sourcesRecursive;
        }
    }
}
