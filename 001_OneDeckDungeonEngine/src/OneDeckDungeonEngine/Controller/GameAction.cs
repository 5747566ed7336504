/*
 * Base for every game action: each one holds the game model, the controller that caused it, and a
 * list of response callbacks. BaseDoAction wraps the subclass's DoAction with the finished flag.
 * BaseAfterAction then removes any saved FlowInfo from the game, runs the AfterAction hook, and
 * calls each response with this action. The FlowInfo constructor rebuilds an action from a saved
 * state and marks it as continuing, which by default stops the view from being notified. The
 * Source properties walk back through nested actions and activations to find the originating
 * effect or effect controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public abstract class GameAction : BaseController
    {
        /// <summary>
        /// False before the first run and while DoAction executes; it becomes true only after
        /// DoAction returns normally.
        /// </summary>
        private bool _isFinished;

        /// <summary>
        /// RemoveAllResponses replaces this list rather than clearing it, so a list it has already
        /// handed out is unaffected.
        /// </summary>
        private List<Action<GameAction>> _responses;

        public abstract void DoAction();

        public abstract string ToFriendlyString();

        protected Game Game { get; private set; }

        public BaseController Source { get; private set; }

        /// <summary>
        /// Null when the action has no source, for example one started directly by the
        /// GameController.
        /// </summary>
        public BaseModel SourceModel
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
        /// An action has no model of its own and reports its source's model instead.
        /// </summary>
        public override BaseModel BaseModel
        {
            get
            {
                return SourceModel;
            }
        }

        /// <summary>
        /// Checks in order: the source's model if it is an Effect, then a source GameAction
        /// searched recursively, then a source Activation. An action created by another action
        /// whose source model is an Effect therefore returns that Effect.
        /// </summary>
        public Effect SourceEffect
        {
            get
            {
                if (SourceModel != null &&
                    SourceModel is Effect)
                {
                    return SourceModel as Effect;
                }

                if (Source != null &&
                    Source is GameAction)
                {
                    return (Source as GameAction).SourceEffect;
                }

                if (Source != null &&
                    Source is Activation)
                {
                    return (Source as Activation).SourceEffect;
                }

                return null;
            }
        }

        /// <summary>
        /// Looks only at a direct EffectController source and does not follow chains of actions.
        /// </summary>
        public DungeonFloorController SourceDungeonFloorController
        {
            get
            {
                if (Source is EffectController)
                {
                    return (Source as EffectController).OwnerDungeonFloorController;
                }

                return null;
            }
        }

        /// <summary>
        /// Follows at most one step, through an Activation; a GameAction source gives null here.
        /// </summary>
        public EffectController SourceEffectController
        {
            get
            {
                if (Source is EffectController)
                {
                    return (EffectController)Source;
                }

                if (Source is Activation)
                {
                    return (Source as Activation).SourceEffectController;
                }

                return null;
            }
        }

        /// <summary>
        /// Non-null only when the immediate source is a SufferConsequencesAction.
        /// </summary>
        public SufferConsequencesAction SourceSufferConsequencesAction
        {
            get
            {
                if (Source is SufferConsequencesAction)
                {
                    return (SufferConsequencesAction)Source;
                }

                return null;
            }
        }

        /// <summary>
        /// Null unless a subclass overrides it.
        /// </summary>
        public virtual RevealInformationType? RevealInformationType
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Text used in log and display messages; it is "GameController" when there is no source.
        /// </summary>
        protected string SourceString
        {
            get
            {
                if (Source is EffectController)
                {
                    return (Source as EffectController).Title;
                }
                else if (Source == null)
                {
                    return "GameController";
                }
                
                return Source.ToString();
            }
        }

        /// <summary>
        /// When set, the override wins over the flag maintained by BaseDoAction.
        /// </summary>
        public bool IsFinished
        {
            get
            {
                if (OverrideIsFinished != null)
                {
                    return OverrideIsFinished.Value;
                }

                return _isFinished;
            }
        }

        /// <summary>
        /// Null means IsFinished falls back to the internal flag.
        /// </summary>
        protected bool? OverrideIsFinished { get; set; }

        /// <summary>
        /// If true, this Action was created from a saved state FlowInfo.
        /// </summary>
        public bool IsContinuingGame { get; private set; }

        /// <summary>
        /// By default, Actions are successful (true)
        /// 
        /// Also, by default, a MoveCardAction is considered
        /// successful only if the card object is
        /// in its final location when it is done moving.
        /// 
        /// This may not always be what you want.
        /// </summary>
        public bool IsSuccessful { get; private set; }

        protected IEnumerable<Action<GameAction>> Responses
        {
            get
            {
                return _responses;
            }
        }

        /// <summary>
        /// A freshly created action counts as successful and as not continuing a saved game.
        /// </summary>
        public GameAction(GameController gameController, Game game, BaseController source)
            : base(gameController)
        {
            this.Game = game;
            this.Source = source;
            this.IsContinuingGame = false;
            this.IsSuccessful = true;
            _responses = new List<Action<GameAction>>();
        }

        /// <summary>
        /// Keeps the FlowInfo so that BaseAfterAction can remove it from the game once the action
        /// completes.
        /// </summary>
        public GameAction(GameController gameController, Game game, FlowInfo flowInfo)
            : base(gameController)
        {
            this.Game = game;
            this.Source = FindBaseController(flowInfo.Source);
            this.IsContinuingGame = true;
            this.FlowInfo = flowInfo;
            this.IsSuccessful = true;
            _responses = new List<Action<GameAction>>();
        }

        public void BaseDoAction()
        {
            // Resetting the flag first means a rerun of the action counts as unfinished until
            // DoAction returns again.
            _isFinished = false;
            DoAction();
            _isFinished = true;
        }

        /// <summary>
        /// The default only logs a warning; actions that can resume from a saved state override
        /// this.
        /// </summary>
        public virtual void DoAction(FlowInfo flowInfo)
        {
            Log.Warning("DoAction(FlowInfo) called but is not implemeneted by: " + GetType());
        }

        public void BaseAfterAction()
        {
            // The saved flow entry is removed before AfterAction and the responses run.
            if (FlowInfo != null)
            {
                Game.RemoveFlowInfo(FlowInfo);
            }

            AfterAction();

            // Responses run in the order they were added, after the AfterAction hook.
            foreach (Action<GameAction> r in Responses)
            {
                r.Invoke(this);
            }
        }

        /// <summary>
        /// Hook for subclasses; empty by default.
        /// </summary>
        protected virtual void AfterAction()
        {

        }

        protected Card FindCard(CardController cardController)
        {
            // Matches model objects through the controller's IsCard; FirstOrDefault gives null
            // when nothing matches, and the other list-based Find helpers below behave the same
            // way.
            return Game.Cards.Where(c => cardController.IsCard(c)).FirstOrDefault();
        }

        protected HeroCard FindHeroCard(HeroCardController heroCardController)
        {
            return Game.HeroCards.Where(c => heroCardController.IsCard(c)).FirstOrDefault();
        }

        protected Boss FindBoss(BossController boss)
        {
            // Casts the controller's model, so the result is null if that model is not a Boss;
            // FindLocation works the same way for Location.
            return boss.BaseModel as Boss;
        }

        protected EncounterCard FindEncounterCard(EncounterCardController cardController)
        {
            return Game.EncounterCards.Where(c => cardController.IsCard(c)).FirstOrDefault();
        }

        protected Location FindLocation(LocationController locationController)
        {
            return locationController.BaseModel as Location;
        }

        protected ChallengeBox FindChallengeBox(ChallengeBoxController challengeBoxController)
        {
            return Game.ActiveChallengeBoxes.Where(cb => challengeBoxController.IsChallengeBox(cb)).FirstOrDefault();
        }

        protected Skill FindSkill(SkillController skillController)
        {
            return Game.HeroCards.SelectMany(hc => hc.Skills).Where(s => skillController.IsSkill(s)).FirstOrDefault();
        }

        protected Potion FindPotion(PotionController potionController)
        {
            return Game.Potions.Where(p => potionController.IsPotion(p)).FirstOrDefault();
        }

        protected Challenge FindChallenge(ChallengeController challengeController)
        {
            // Encounter challenges are searched among the encounter cards, and a boss challenge
            // counts only if it matches the dungeon's current boss; any other case gives null.
            if (challengeController.IsEncounter)
            {
                return Game.EncounterCards.Where(e => challengeController.IsChallenge(e.Challenge)).Select(e => e.Challenge).FirstOrDefault();
            }

            if (challengeController.IsBoss && challengeController.IsChallenge(Game.DungeonCard.Boss))
            {
                return Game.DungeonCard.Boss;
            }

            return null;
        }

        public override string ToString()
        {
            return string.Format("[{0}: Source: {1}]", GetType().Name, SourceString);
        }

        /// <summary>
        /// True if the GameAction is completely finished, including any Actions that it triggered (e.g. Responses, Triggers, etc).
        /// By default this is true when the GameAction has no Activations, but should be overridden as necessary.
        /// </summary>
        /// <returns><c>true</c> if this instance is resolved; otherwise, <c>false</c>.</returns>
        public virtual bool IsResolved()
        {
            return !HasActivations(this);
        }

        public void SetSuccessful(bool successful)
        {
            IsSuccessful = successful;
        }

        /// <summary>
        /// Flags the game state to be saved after this action.
        /// </summary>
        public virtual bool ShouldSaveAfterAction()
        {
            return false;
        }

        /// <summary>
        /// This method should return whether or not the GameAction should notify the GameView.
        /// One of the main reasons for doing this is to support "Flow" calls when continuing
        /// a game from a saved game state.
        /// </summary>
        public virtual bool ShouldNotifyView()
        {
            // Continuing from a saved state means no view notification unless a subclass overrides
            // this.
            if (IsContinuingGame)
            {
                return false;
            }

            return true;
        }

        public void AddResponse(Action<GameAction> response)
        {
            // Null responses are ignored.
            if (response != null)
            {
                _responses.Add(response);
            }
        }

        public IEnumerable<Action<GameAction>> RemoveAllResponses()
        {
            // Returns a copy and starts a new empty list, so responses added later are not
            // included in what was returned.
            var r = _responses.ToList();

            _responses = new List<Action<GameAction>>();

            return r;
        }

        private IEnumerable<BaseController> _sourcesRecursive;
        /// <summary>
        /// Source is set only in the constructors, so the list computed on the first call remains
        /// valid for later calls.
        /// </summary>
        public IEnumerable<BaseController> GetSourcesRecursive()
        {
            if (_sourcesRecursive == null)
            {
                _sourcesRecursive = FindSourcesRecursive(Source);
            }
            
            return _sourcesRecursive;
        }
    }
}
