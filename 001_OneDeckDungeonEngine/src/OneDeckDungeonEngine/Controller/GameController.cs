/*
 * Builds a controller around each part of the Game model and looks them up again from model
 * objects by searching lists that are rebuilt on every call. The state machine starts in
 * StartGame, moves on through EnterNextState and EnterState, and offers the identified potions
 * after each state runs. Every change goes through DoAction: watchers hear BeforeAction, the view
 * is told, the action runs, and then it is concluded. An action that still has pending activations
 * waits in a queue until CheckForResolvedActions finds it resolved. The activation list holds the
 * choices offered to the heroes and raises view events as entries are added or removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// The hub of the engine: holds a controller for each part of the Game model, runs the state machine,
    /// performs every GameAction and keeps the current Activations. The view listens through the invokers.
    /// </summary>
    public partial class GameController
    {
        public delegate void GameActionEvent(GameAction action);
        public delegate void ActivationEvent(Activation activation);
        public delegate void SuggestSaveEvent();

        /// <summary>
        /// Public delegate fields invoked with ?.Invoke, so a hook left unset simply goes without
        /// notification.
        /// </summary>
        public GameActionEvent OnWillPerformActionInvoker;
        public GameActionEvent OnDidPerformActionInvoker;
        public ActivationEvent OnActivationInvoker;
        public ActivationEvent OnDeactivationInvoker;
        public SuggestSaveEvent OnSuggestSaveInvoker;

        /// <summary>
        /// Filled once in the constructor; the lists are readonly and nothing in this class adds to
        /// or removes from them afterwards.
        /// </summary>
        private readonly List<LocationController> _locationControllers;
        private readonly List<HeroCardController> _heroCardControllers;
        private readonly List<EncounterCardController> _encounterCardControllers;
        private readonly List<LevelController> _levelControllers;
        private readonly List<PotionController> _potionControllers;
        private readonly List<StateController> _stateControllers;
        /// <summary>
        /// Choices currently offered to the heroes; any entry that is not persistent keeps
        /// IsReadyToEnterNextState false.
        /// </summary>
        private readonly List<Activation> _currentActivations;
        /// <summary>
        /// Effects that hear of every action through NotifyWatchers and of each proceeding
        /// activation through AfterActivationProceeds.
        /// </summary>
        private readonly List<EffectController> _gameActionWatchers;
        /// <summary>
        /// Each pending action is kept with its notifyEffects flag, so the later AfterAction
        /// honours the same choice about notifying watchers.
        /// </summary>
        private readonly List<KeyValuePair<GameAction, bool>> _unresolvedActions;

        #region Constructors

        public GameController(Game game)
        {
            Game = game;
            _currentActivations = new List<Activation>();
            _gameActionWatchers = new List<EffectController>();
            _unresolvedActions = new List<KeyValuePair<GameAction, bool>>();
            // Only the game-level locations get controllers here; hero, level, skill, feat and
            // challenge box locations are reached through their owners in AllLocationControllers.
            _locationControllers = Game.GameLocations.Select(l => new LocationController(this, l)).ToList();
            _heroCardControllers = new List<HeroCardController>();
            _encounterCardControllers = new List<EncounterCardController>();
            _levelControllers = new List<LevelController>();
            _potionControllers = new List<PotionController>();
            _stateControllers = new List<StateController>();

            foreach (HeroCard heroCard in Game.HeroCards)
            {
                // The factory's result is cast to the expected controller type, so a mismatch
                // throws InvalidCastException during construction.
                _heroCardControllers.Add((HeroCardController)CardControllerFactory.CreateInstance(this, heroCard));
            }

            foreach (EncounterCard encounterCard in Game.EncounterCards)
            {
                _encounterCardControllers.Add((EncounterCardController)CardControllerFactory.CreateInstance(this, encounterCard));
            }

            StairsCardController = (StairsCardController)CardControllerFactory.CreateInstance(this, Game.StairsCard);
            DungeonCardController = (DungeonCardController)CardControllerFactory.CreateInstance(this, Game.DungeonCard);

            foreach (Level level in Game.Levels)
            {
                _levelControllers.Add((LevelController)CardControllerFactory.CreateInstance(this, level));
            }

            foreach (Potion potion in Game.InitialPotions)
            {
                _potionControllers.Add(new PotionController(this, potion));
            }

            // States of type None get no controller, and neither does any state for which the
            // factory returns null.
            foreach (State state in Game.States.Where(s => s.StateType != StateType.None))
            {
                StateController stateController = StateControllerFactory.CreateInstance(this, state);
                if (stateController != null)
                {
                    _stateControllers.Add(stateController);
                }
            }
        }

        #endregion

        #region Properties

        public Game Game { get; private set; }

        public Journal Journal { get { return Game.Journal; } }

        public bool HasGameStarted { get; private set; }

        public bool IsGameOver { get { return Game.IsGameOver; } }

        /// <summary>
        /// Found again by search on each access, so it follows Game.CurrentState as it changes.
        /// </summary>
        public StateController CurrentStateController { get { return FindStateController(Game.CurrentState); } }

        public LocationController Deck { get { return FindLocationController(Game.Deck); } }
        public LocationController Discard { get { return FindLocationController(Game.Discard); } }
        public LocationController DoorArea { get { return FindLocationController(Game.DoorArea); } }
        public LocationController GeneralSupply { get { return FindLocationController(Game.GeneralSupply); } }
        public LocationController OutOfGame { get { return FindLocationController(Game.OutOfGame); } }
        public LocationController IdentifiedPotionsLocation { get { return FindLocationController(Game.IdentifiedPotions); } }

        public IEnumerable<HeroCardController> HeroCardControllers { get { return _heroCardControllers; } }
        public HeroCardController OnePlayerHero { get { return _heroCardControllers.FirstOrDefault(); } }
        public HeroCardController TwoPlayerHero { get { return _heroCardControllers.ElementAtOrDefault(1); } }
        public int NumberOfHeroes { get { return _heroCardControllers.Count; } }

        public IEnumerable<EncounterCardController> EncounterCardControllers { get { return _encounterCardControllers; } }
        public StairsCardController StairsCardController { get; private set; }
        public DungeonCardController DungeonCardController { get; private set; }

        public IEnumerable<LevelController> LevelControllers { get { return _levelControllers; } }
        public int CurrentLevelNumber { get { return Game.CurrentLevelNumber; } }
        public LevelController CurrentLevelController { get { return FindLevelController(Game.CurrentLevel); } }
        public int CurrentExperiencePoints { get { return CurrentLevelController.CurrentLevelExperiencePoints; } }

        /// <summary>
        /// Null when there is no current challenge; otherwise found by searching all challenge
        /// controllers.
        /// </summary>
        public ChallengeController CurrentChallengeController { get { return Game.CurrentChallenge != null ? FindChallengeController(Game.CurrentChallenge) : null; } }
        public EncounterCardController CurrentEncounterCardController { get { return CurrentChallengeController != null ? CurrentChallengeController.OwnerEncounterCardController : null; } }
        public PerilController CurrentPerilController { get { return CurrentChallengeController != null && CurrentChallengeController.IsPeril ? CurrentChallengeController.ToPeril() : null; } }
        public PerilOptionController CurrentPerilOptionController { get { return CurrentPerilController != null ? CurrentPerilController.CurrentPerilOptionController : null; } }
        public DieType? CurrentPerilOptionDieType { get { return CurrentPerilOptionController != null ? CurrentPerilOptionController.ChallengeBoxController.DieType : null; } }

        /// <summary>
        /// Passes true for forCurrentChallengeOnly, which leaves out boxes of door-area cards other
        /// than the current challenge's.
        /// </summary>
        public IEnumerable<ChallengeBoxController> ActiveChallengeBoxesForCurrentChallenge { get { return FindActiveChallengeBoxControllers(cbc => true, true); } }

        public IEnumerable<Die> DiceInGame { get { return Game.Dice; } }
        public IEnumerable<Die> DiceInDicePools { get { return HeroCardControllers.SelectMany(hcc => hcc.DicePool.Dice); } }
        public IEnumerable<Die> DiceInChallengeBoxes { get { return FindActiveChallengeBoxControllers(cbc => true, false).SelectMany(cbc => cbc.Dice); } }
        public IEnumerable<Die> DiceInSkillPayment { get { return AllSkillControllers.SelectMany(sc => sc.PaymentLocation.Dice); } }
        public Die PoisonDie { get { return Game.PoisonDie; } }

        public int NumberOfPotionTokens { get { return Game.NumberOfPotionTokens; } }
        public IEnumerable<PotionController> ActivePotionControllers { get { return Game.Potions.Select(p => FindPotionController(p)); } }
        public IEnumerable<PotionController> InitialPotionControllers { get { return Game.InitialPotions.Select(p => FindPotionController(p)); } }
        public IEnumerable<SkillController> SkillControllers { get { return AllSkillControllers; } }
        public EndingResult? GameOverEndingResult { get { return Game.GameOverEndingResult; } }

        public int NumberOfStairsTokens { get { return StairsCardController.NumberOfTokens; } }
        /// <summary>
        /// The stairs card is visible when it is on top of the deck.
        /// </summary>
        public bool IsStairsCardVisible { get { return Deck.TopCard == StairsCardController; } }
        /// <summary>
        /// Time left is the number of deck cards other than the stairs card.
        /// </summary>
        public int TimeRemaining { get { return Deck.CardControllers.Count(cc => cc != StairsCardController); } }

        public IEnumerable<EncounterCardController> OpenDoorsInDoorArea { get { return DoorArea.EncounterCardControllers.Where(ecc => ecc.IsDoorOpen); } }
        public int NumberOfOpenDoorsInDoorArea { get { return OpenDoorsInDoorArea.Count(); } }
        public int NumberOfDoorsInDoorArea { get { return DoorArea.EncounterCardControllers.Count(); } }
        public int NumberOfClosedDoorsInDoorArea { get { return NumberOfDoorsInDoorArea - NumberOfOpenDoorsInDoorArea; } }

        public bool IsForestOfShadowsMode { get { return Game.IsForestOfShadowsMode; } }

        public IEnumerable<Activation> CurrentActivations { get { return _currentActivations; } }

        public IEnumerable<EffectController> ActiveGameActionWatchers { get { return _gameActionWatchers; } }

        /// <summary>
        /// True when nothing is left for the heroes to decide: the view may then call EnterNextState.
        /// </summary>
        public bool IsReadyToEnterNextState { get { return HasGameStarted && !IsGameOver && !_currentActivations.Any(a => !a.IsPersistent); } }

        /// <summary>
        /// A new list is built on each call; basic skill cards are included only for heroes that
        /// have one.
        /// </summary>
        private IEnumerable<CardController> AllCardControllers
        {
            get
            {
                var cards = new List<CardController>();
                cards.AddRange(_heroCardControllers);
                cards.AddRange(_heroCardControllers.Where(hcc => hcc.BasicSkillCardController != null).Select(hcc => hcc.BasicSkillCardController));
                cards.AddRange(_encounterCardControllers);
                cards.AddRange(_levelControllers);
                cards.Add(StairsCardController);
                cards.Add(DungeonCardController);
                return cards;
            }
        }

        /// <summary>
        /// Only encounter cards that have a foe or a peril contribute, plus the boss.
        /// </summary>
        private IEnumerable<ChallengeController> AllChallengeControllers
        {
            get
            {
                var challenges = new List<ChallengeController>();
                challenges.AddRange(_encounterCardControllers.Select(ecc => ecc.FoeController).Where(c => c != null));
                challenges.AddRange(_encounterCardControllers.Select(ecc => ecc.PerilController).Where(c => c != null));
                challenges.Add(DungeonCardController.BossController);
                return challenges;
            }
        }

        private IEnumerable<ChallengeBoxController> AllChallengeBoxControllers
        {
            get
            {
                // A peril's boxes are those of its options; dungeon floor boxes are added after
                // all challenge boxes.
                return AllChallengeControllers.SelectMany(cc => cc.IsPeril ? cc.ToPeril().PerilOptionControllers.Select(poc => poc.ChallengeBoxController) : cc.ChallengeBoxControllers)
                    .Concat(DungeonCardController.DungeonFloorControllers.SelectMany(dfc => dfc.ChallengeBoxControllers));
            }
        }

        private IEnumerable<SkillController> AllSkillControllers
        {
            get
            {
                // Innate and basic skills may be null and are filtered out together with encounter
                // cards that have no skill.
                return _heroCardControllers.SelectMany(hcc => new[] { hcc.InnateSkillController, hcc.BasicSkillController }.Concat(hcc.TalentSkillControllers))
                    .Concat(_encounterCardControllers.Select(ecc => ecc.SkillController))
                    .Where(sc => sc != null);
            }
        }

        private IEnumerable<PotionController> AllPotionControllers
        {
            get { return _potionControllers.Concat(_encounterCardControllers.Select(ecc => ecc.PotionController).Where(pc => pc != null)); }
        }

        private IEnumerable<HeroicFeatController> AllHeroicFeatControllers
        {
            get { return _heroCardControllers.Select(hcc => hcc.HeroicFeatController).Where(hfc => hfc != null); }
        }

        private IEnumerable<LocationController> AllLocationControllers
        {
            get
            {
                return _locationControllers
                    .Concat(_heroCardControllers.SelectMany(hcc => hcc.LocationControllers))
                    .Concat(_levelControllers.Select(lc => lc.ExperienceLocation))
                    .Concat(AllSkillControllers.Select(sc => sc.PaymentLocation))
                    .Concat(AllHeroicFeatControllers.Select(hfc => hfc.Storage))
                    .Concat(AllChallengeBoxControllers);
            }
        }

        /// <summary>
        /// Each effect is expanded with its children through SelfAndChildEffectControllers, and
        /// heroic feat controllers are appended as effects of their own.
        /// </summary>
        private IEnumerable<EffectController> AllEffectControllers
        {
            get
            {
                return AllSkillControllers.Select(sc => sc.EffectController)
                    .Concat(AllPotionControllers.Select(pc => pc.EffectController))
                    .Concat(_encounterCardControllers.Select(ecc => ecc.FoeController).Where(fc => fc != null).Select(fc => fc.EffectController))
                    .Concat(DungeonCardController.DungeonFloorControllers.Select(dfc => dfc.EffectController))
                    .Append(DungeonCardController.BossController.EffectController)
                    .Where(ec => ec != null)
                    .SelectMany(ec => ec.SelfAndChildEffectControllers)
                    .Concat(AllHeroicFeatControllers);
            }
        }

        #endregion

        #region Find functions

        public BaseController FindBaseController(BaseModel model)
        {
            if (model == null)
            {
                return null;
            }

            // Every collection is rebuilt on each call. The first controller whose model matches
            // wins, so the order of this concatenation decides which one is returned if several
            // match.
            IEnumerable<BaseController> controllers = AllCardControllers.Cast<BaseController>()
                .Concat(AllLocationControllers)
                .Concat(AllChallengeControllers)
                .Concat(AllSkillControllers)
                .Concat(AllPotionControllers)
                .Concat(AllEffectControllers)
                .Concat(_stateControllers);

            return controllers.FirstOrDefault(c => c.IsBaseModel(model));
        }

        public CardController FindCardController(Card card)
        {
            return card != null ? AllCardControllers.FirstOrDefault(cc => cc.IsCard(card)) : null;
        }

        public CardController FindCardController(Func<CardController, bool> cardCriteria)
        {
            return AllCardControllers.FirstOrDefault(cardCriteria);
        }

        public CardController FindCardController(string identifier)
        {
            return AllCardControllers.FirstOrDefault(cc => cc.Identifier == identifier);
        }

        public IEnumerable<CardController> FindCardControllers(Func<CardController, bool> cardCriteria)
        {
            return AllCardControllers.Where(cardCriteria);
        }

        public IEnumerable<HeroCardController> FindHeroCardController(Func<HeroCardController, bool> heroCriteria)
        {
            // Same result as FindHeroCardControllers.
            return FindHeroCardControllers(heroCriteria);
        }

        public IEnumerable<HeroCardController> FindHeroCardControllers(Func<HeroCardController, bool> heroCriteria)
        {
            return _heroCardControllers.Where(heroCriteria);
        }

        public HeroCardController FindPartner(HeroCardController heroCardController)
        {
            // The first hero that is not the given one; null in a one-hero game, and the first
            // hero if the one given is not in the list.
            return _heroCardControllers.FirstOrDefault(hcc => hcc != heroCardController);
        }

        public HeroicFeatController FindHeroicFeatController(HeroicFeat feat)
        {
            return AllHeroicFeatControllers.FirstOrDefault(hfc => hfc.IsBaseModel(feat));
        }

        public IEnumerable<HeroicFeatController> FindHeroicFeatControllers(Func<HeroicFeatController, bool> criteria)
        {
            return AllHeroicFeatControllers.Where(criteria);
        }

        public LevelController FindLevelController(Level level)
        {
            return _levelControllers.FirstOrDefault(lc => lc.IsLevel(level));
        }

        public LocationController FindLocationController(Location location)
        {
            return location != null ? AllLocationControllers.FirstOrDefault(lc => lc.IsBaseModel(location)) : null;
        }

        public PotionController FindPotionController(Potion potion)
        {
            return AllPotionControllers.FirstOrDefault(pc => pc.IsPotion(potion));
        }

        public SkillController FindSkillController(Skill skill)
        {
            return AllSkillControllers.FirstOrDefault(sc => sc.IsSkill(skill));
        }

        public StateController FindStateController(StateType stateType)
        {
            return _stateControllers.FirstOrDefault(sc => sc.IsStateType(stateType));
        }

        public StateController FindStateController(State state)
        {
            return state != null ? _stateControllers.FirstOrDefault(sc => sc.IsState(state)) : null;
        }

        public ChallengeController FindChallengeController(Challenge challenge)
        {
            return AllChallengeControllers.FirstOrDefault(cc => cc.IsChallenge(challenge));
        }

        public IEnumerable<ChallengeBoxController> FindActiveChallengeBoxControllers(Func<ChallengeBoxController, bool> boxCriteria, bool forCurrentChallengeOnly)
        {
            IEnumerable<ChallengeBox> boxes = Game.ActiveChallengeBoxes;
            if (forCurrentChallengeOnly)
            {
                // A box is dropped only if it belongs to a door-area card's challenge that is not
                // the current challenge. Floor and boss boxes, and boxes of cards outside the door
                // area, are kept.
                boxes = boxes.Where(cb => !Game.DoorArea.EncounterCards.Any(ec => ec.Challenge.ChallengeBoxes.Contains(cb)) || (Game.CurrentChallenge != null && Game.CurrentChallenge.ChallengeBoxes.Contains(cb)));
            }

            // Flattened once so the lookup for each box does not rebuild every controller list.
            List<ChallengeBoxController> controllers = AllChallengeBoxControllers.ToList();
            // Boxes with no matching controller are skipped, and the result is copied to a list
            // before the caller sees it.
            return boxes.Select(cb => controllers.FirstOrDefault(cbc => cbc.IsChallengeBox(cb))).Where(cbc => cbc != null && boxCriteria(cbc)).ToList();
        }

        public ChallengeBoxController FindActiveChallengeBoxController(ChallengeBox box, bool forCurrentChallengeOnly)
        {
            return FindActiveChallengeBoxController(cbc => cbc.IsChallengeBox(box), forCurrentChallengeOnly);
        }

        public ChallengeBoxController FindActiveChallengeBoxController(Func<ChallengeBoxController, bool> boxCriteria, bool forCurrentChallengeOnly)
        {
            return FindActiveChallengeBoxControllers(boxCriteria, forCurrentChallengeOnly).FirstOrDefault();
        }

        public IEnumerable<Die> FindDice(Func<Die, bool> dieCriteria)
        {
            return DiceInGame.Where(dieCriteria);
        }

        /// <summary>
        /// Dice that can be gained: the ones in the general supply.
        /// </summary>
        public IEnumerable<Die> FindAvailableDice(Func<Die, bool> criteria)
        {
            return GeneralSupply.Dice.Where(criteria);
        }

        /// <summary>
        /// Dice the heroes may discard back to the general supply: unlocked dice in their dice pools.
        /// </summary>
        public IEnumerable<Die> FindDiscardableDice(Func<Die, bool> criteria)
        {
            return DiceInDicePools.Where(d => !d.IsLockedByEffect).Where(criteria);
        }

        public IEnumerable<Activation> FindActivations(Func<Activation, bool> activationCriteria = null)
        {
            // A null criterion matches everything; the copy lets callers deactivate while looping
            // over the result.
            return _currentActivations.Where(activationCriteria ?? (a => true)).ToList();
        }

        public IEnumerable<T> FindActivations<T>(Func<T, bool> activationCriteria = null) where T : Activation
        {
            return _currentActivations.OfType<T>().Where(activationCriteria ?? (a => true)).ToList();
        }

        #endregion

        #region State machine

        /// <summary>
        /// Starts the game: effects begin watching, then the first state (or, when continuing, the saved one) runs.
        /// </summary>
        public void StartGame(bool continuingGame, bool runState)
        {
            // Set before anything else, since IsReadyToEnterNextState stays false until the game
            // has started.
            HasGameStarted = true;

            // The effects are copied to a list before each one's StartGame runs.
            foreach (EffectController effectController in AllEffectControllers.ToList())
            {
                effectController.StartGame();
            }

            if (runState)
            {
                if (continuingGame && CurrentStateController != null)
                {
                    FlowInfo flow = Game.RootFlowInfo;
                    // A flow that is a state change means the saved state had been entered but had
                    // not yet run.
                    if (flow != null && flow.IsChangeState)
                    {
                        // The state was entered and has not run yet.
                        Game.RemoveFlowInfo(flow);
                        CurrentStateController.BaseRunState(false);
                    }
                    else
                    {
                        // The state runs as resumed (true), and the saved action flow, if there is
                        // one, is carried on after it.
                        CurrentStateController.BaseRunState(true);
                        if (flow != null)
                        {
                            ContinueFlow(flow);
                        }
                    }
                    // Same closing steps as EnterState: actions that are now resolved are
                    // concluded and the potion activations are offered again.
                    CheckForResolvedActions();
                    ActivatePotions(CurrentStateController);
                }
                else
                {
                    // A game that is new, or saved with no current state, starts at StartOfFloor.
                    EnterState(FindStateController(StateType.StartOfFloor));
                }
            }
        }

        /// <summary>
        /// Resumes the action in progress when the game was saved; the activation that started it was already used.
        /// </summary>
        private void ContinueFlow(FlowInfo flow)
        {
            // The flow's flags pick the action; a flow that is none of roll, feat or skill is
            // taken as a potion use.
            GameAction action = flow.IsRollDice ? new RollDiceAction(this, Game, flow)
                : flow.IsUseHeroicFeat ? new UseHeroicFeatAction(this, Game, flow)
                : flow.IsUseSkill ? new UseSkillAction(this, Game, flow)
                : new UsePotionAction(this, Game, flow);
            // Since && binds tighter than ||, two kinds of activation are removed: roll
            // activations whose dice are all in the flow, and the activation of the heroic feat
            // being used. This keeps the resumed action from being offered again.
            Deactivate(a => flow.IsRollDice && a is RollDiceActivation roll && roll.DiceToRoll.All(flow.Dice.Contains)
                || a is HeroicFeatActivation feat && feat.HeroicFeatController == (action as UseHeroicFeatAction)?.HeroicFeatBeingUsed);
            // Run with the flow directly rather than through DoAction, so watchers get no
            // BeforeAction; they do hear AfterAction when it is concluded.
            action.DoAction(flow);
            ConcludeAction(action, true);
        }

        /// <summary>
        /// Moves to the state set by SetNextState, or else to the one the current state leads to, and runs it.
        /// </summary>
        public void EnterNextState()
        {
            // A next state set through SetNextState takes precedence over the current state's own
            // successor.
            StateController next = FindStateController(Game.OverrideNextState);
            if (next == null && CurrentStateController != null)
            {
                next = CurrentStateController.GetNextStateController();
            }

            if (next != null)
            {
                EnterState(next);
            }
            else
            {
                // With no next state, only an error is logged and the game stays in the current
                // state.
                Log.Error("EnterNextState() found no next state after " + CurrentStateController);
            }
        }

        private void EnterState(StateController stateController)
        {
            // The change goes through DoAction so watchers hear of it. The target run afterwards
            // is read back from the action rather than taken from the argument, so a target that
            // changed during the action is the one that runs.
            ChangeStateAction changeState = DoAction(new ChangeStateAction(this, Game, null, stateController));
            if (!IsGameOver && changeState.ToStateController != null)
            {
                changeState.ToStateController.BaseRunState(false);
                CheckForResolvedActions();
                ActivatePotions(changeState.ToStateController);
            }
        }

        /// <summary>
        /// Each state offers the identified potions that can be drunk now.
        /// </summary>
        private void ActivatePotions(BaseController source)
        {
            // Every potion activation is removed first, so none is left over from the previous
            // state; then one is added for each identified potion that can be drunk now.
            Deactivate(a => a is PotionActivation);
            foreach (PotionController potion in ActivePotionControllers.Where(pc => !IsGameOver && CanBeActivatedNow(pc)).ToList())
            {
                AddActivation(new PotionActivation(this, source, null, potion));
            }
        }

        /// <summary>
        /// Sets the state to enter next; StateType.None clears it so that the current state's own successor follows.
        /// </summary>
        public State SetNextState(StateType stateType)
        {
            // StateType.None, or a type with no matching state, gives null and clears the
            // override.
            State state = stateType == StateType.None ? null : Game.States.FirstOrDefault(s => s.StateType == stateType);
            Game.SetOverrideNextState(state);
            return state;
        }

        public void SkipState(BaseController source, ChangeStateAction changeStateAction, StateController newToStateController)
        {
            DoAction(new SkipStateAction(this, Game, source, changeStateAction, newToStateController));
        }

        public bool IsCurrentState(StateType stateType)
        {
            return CurrentStateController != null && CurrentStateController.IsStateType(stateType);
        }

        public void IncreaseTurnIndex()
        {
            Game.IncreaseTurnIndex();
        }

        public void IncreaseRoundIndex()
        {
            Game.IncreaseRoundIndex();
        }

        #endregion

        #region Performing actions

        private T DoAction<T>(T action, bool notifyEffects = true) where T : GameAction
        {
            // Watchers hear of the action first; IsSuccessful is read only after their
            // BeforeAction calls.
            if (notifyEffects)
            {
                NotifyWatchers(action, true);
            }

            if (action.IsSuccessful)
            {
                if (action.ShouldNotifyView())
                {
                    OnWillPerformActionInvoker?.Invoke(action);
                }

                action.BaseDoAction();
            }

            // Concluded even when it did not succeed, so watchers and the view still get the after
            // notifications.
            ConcludeAction(action, notifyEffects);
            return action;
        }

        /// <summary>
        /// A resolved action is concluded now; one that left activations behind waits for CheckForResolvedActions.
        /// </summary>
        private void ConcludeAction(GameAction action, bool notifyEffects)
        {
            if (action.IsResolved())
            {
                AfterAction(action, notifyEffects);
            }
            else
            {
                // The flag is queued with the action so CheckForResolvedActions later concludes it
                // the same way.
                _unresolvedActions.Add(new KeyValuePair<GameAction, bool>(action, notifyEffects));
            }
        }

        /// <summary>
        /// Concludes an action: watchers hear of it (when raiseEvents), the view is told, the action's responses run.
        /// </summary>
        public void AfterAction(GameAction action, bool raiseEvents = true)
        {
            if (raiseEvents)
            {
                NotifyWatchers(action, false);
            }

            if (action.ShouldNotifyView())
            {
                OnDidPerformActionInvoker?.Invoke(action);
            }

            // Saved while the action's flow is still in progress, so that continuing can resume it.
            if (action.ShouldSaveAfterAction())
            {
                OnSuggestSaveInvoker?.Invoke();
            }

            // The action's own after-steps run last, after watchers, the view and the save
            // suggestion.
            action.BaseAfterAction();
        }

        public void AfterActions(IEnumerable<GameAction> actions, bool raiseEvents)
        {
            // The sequence is copied first, so AfterAction calls that change its source do not
            // disturb the loop.
            foreach (GameAction action in actions.ToList())
            {
                AfterAction(action, raiseEvents);
            }
        }

        private void NotifyWatchers(GameAction action, bool before)
        {
            // Copied first because a watcher's callback may add or remove watchers. Watchers not
            // in play are skipped unless they ask to watch regardless.
            foreach (EffectController watcher in _gameActionWatchers.ToList())
            {
                if (IsEffectInPlay(watcher) || watcher.WatchActionsEvenWhenNotActive())
                {
                    if (before)
                    {
                        watcher.BeforeAction(action);
                    }
                    else
                    {
                        watcher.AfterAction(action);
                    }
                }
            }

            // Only activations flagged as watching actions hear of it, and after the effect
            // watchers.
            foreach (Activation activation in _currentActivations.Where(a => a.IsWatchingActions).ToList())
            {
                if (before)
                {
                    activation.BeforeAction(action);
                }
                else
                {
                    activation.AfterAction(action);
                }
            }

            // The current state hears of an action only after it is done, and after all watchers
            // and activations.
            if (!before && CurrentStateController != null)
            {
                CurrentStateController.AfterAction(action);
            }
        }

        /// <summary>
        /// An effect hears of actions while its owner is in play: the current encounter's card, an active floor,
        /// the boss while it is fought; the heroes' own skills, potions and feats always.
        /// </summary>
        private bool IsEffectInPlay(EffectController effectController)
        {
            // An encounter card's effect that no skill owns is in play only while that card is the
            // current encounter; a skill taken from an encounter card falls through to the later
            // checks.
            if (effectController.OwnerEncounterCardController != null && effectController.OwnerSkillController == null)
            {
                return effectController.OwnerEncounterCardController == CurrentEncounterCardController;
            }

            if (effectController.OwnerDungeonFloorController != null)
            {
                return DungeonCardController.ActiveDungeonFloorControllers.Contains(effectController.OwnerDungeonFloorController);
            }

            if (effectController.OwnerBossController != null)
            {
                return CurrentChallengeController == effectController.OwnerBossController;
            }

            // Anything else, such as the heroes' skills, potions and feats, counts as always in
            // play.
            return true;
        }

        public void AddGameActionWatcher(EffectController effectController)
        {
            // A watcher is added only once, so it hears each action only once.
            if (!_gameActionWatchers.Contains(effectController))
            {
                _gameActionWatchers.Add(effectController);
            }
        }

        public void RemoveGameActionWatcher(EffectController effectController)
        {
            _gameActionWatchers.Remove(effectController);
        }

        public void CancelAction(BaseController source, GameAction action)
        {
            DoAction(new CancelAction(this, Game, source, action));
        }

        #endregion

        #region Activations

        private T AddActivation<T>(T activation, bool notifyView = true) where T : Activation
        {
            // The activation is listed before its OnActivation hook runs, so it is already among
            // CurrentActivations during that call.
            _currentActivations.Add(activation);
            activation.OnActivation();
            if (notifyView)
            {
                OnActivationInvoker?.Invoke(activation);
            }

            return activation;
        }

        public void Deactivate(Activation activation)
        {
            // Remove returns false for an activation not in the list, so the hook and the view
            // event run only once for each activation.
            if (_currentActivations.Remove(activation))
            {
                activation.OnDeactivation();
                OnDeactivationInvoker?.Invoke(activation);
            }
        }

        public void Deactivate(Func<Activation, bool> criteria)
        {
            // Copied to a list because Deactivate removes from _currentActivations during the
            // loop.
            foreach (Activation activation in _currentActivations.Where(criteria).ToList())
            {
                Deactivate(activation);
            }
        }

        public void DeactivateAll(Func<Activation, bool> criteria)
        {
            // Same as Deactivate with a criterion.
            Deactivate(criteria);
        }

        public void SetActivationsEnabled(BaseController source, IEnumerable<Activation> activations, bool setEnabled, bool isSilent)
        {
            // source is passed twice to the action constructor.
            DoAction(new SetActivationsEnabledAction(this, Game, source, source, activations, setEnabled, isSilent));
        }

        public void DisableActivations(BaseController source, Func<Activation, bool> criteria)
        {
            SetActivationsEnabled(source, FindActivations(criteria), false, false);
        }

        public bool HasActivations(BaseController source)
        {
            // Matches through IsSameSource on each current activation.
            return _currentActivations.Any(a => a.IsSameSource(source));
        }

        public bool IsActivated<T>(Func<T, bool> criteria = null) where T : Activation
        {
            return FindActivations(criteria).Any();
        }

        /// <summary>
        /// Activations may be enabled while the game runs, unless an effect in play forbids it.
        /// </summary>
        public bool IsActivationAllowedToBeActivatedOrEnabled(Activation activation)
        {
            // A finished game allows none; otherwise only an effect answering false forbids it.
            return !IsGameOver && AskAll(AskType.ActivationCanBeActivatedOrEnabled, e => e.AskIfActivationCanBeActivatedOrEnabled(activation)) != false;
        }

        public void AfterActivationProceeds(Activation activation)
        {
            // Unlike NotifyWatchers, this tells every watcher, whether or not its effect is in
            // play.
            foreach (EffectController watcher in _gameActionWatchers.ToList())
            {
                watcher.AfterActivationProceeds(activation);
            }
        }

        /// <summary>
        /// An action that left activations behind is concluded (watchers, view, responses) once they are all done.
        /// </summary>
        public void CheckForResolvedActions()
        {
            KeyValuePair<GameAction, bool> resolved;
            // Scans from the start after each conclusion, since AfterAction may resolve or queue
            // other actions; the earliest resolved action is concluded first. The default pair has
            // a null Key, which ends the loop when none is resolved.
            while ((resolved = _unresolvedActions.FirstOrDefault(pair => pair.Key.IsResolved())).Key != null)
            {
                _unresolvedActions.Remove(resolved);
                AfterAction(resolved.Key, resolved.Value);
            }
        }

        #endregion
    }
}
