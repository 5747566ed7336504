/*
 * Runs the game screen. SetupGame picks a Game from a new-game container, a continue save or the
 * DebugHelper settings, then DisplayGame wraps it in a GameController, subscribes to its events,
 * configures every panel and dice box and starts play. Controller events only queue GameActions
 * and Activations; each Update, while no blocking panel or tutorial step holds play, at most one
 * queued entry moves into a processing list and is handed to its view, and the next state is
 * entered once everything has drained. Undo files are written before activations proceed and wiped
 * when hidden information is revealed; Undo reloads the newest one through DisplayGame.
 */
using DG.Tweening;
using DiceMaster;
using Handelabra;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{

    /// <summary>
    /// Scene controller for one game. It creates nothing it references: every public field below
    /// must already point at an object in the scene, and the GameController it builds is replaced
    /// each time DisplayGame runs.
    /// </summary>
    public class GameViewController : MonoBehaviour
    {
        public GameActionViewFactory GameActionViewFactory;
        public ActivationViewFactory ActivationViewFactory;

        public ExplorationPanel ExplorationPanel;
        public EncounterPanel EncounterPanel;
        public LootPanel LootPanel;
        public BossFightPanel BossFightPanel;
        /// <summary>
        /// ShowActivePanel hides every object in this array before turning one panel on, so a panel
        /// it can choose that is missing from the array would stay visible alongside the new one.
        /// </summary>
        public GameObject[] MainPanels;

        public HeroesPanel HeroesPanel;
        public DiceSupplyPanel DiceSupplyPanel;
        public LevelPanel LevelPanel;
        public PotionPanel PotionPanel;

        public HourglassView HourglassView;

        /// <summary>
        /// Used only when the game has exactly one hero; otherwise DiceBoxes2P is indexed by hero
        /// position, so it needs at least as many entries as there are heroes.
        /// </summary>
        public DiceBox DiceBox1P;
        public DiceBox[] DiceBoxes2P;

        public CanvasGroup MainCanvasGroup;
        /// <summary>
        /// While any of these objects is active, Update stops processing queued interactions,
        /// CheckDieMovableHandler refuses every die and CanRollHandler refuses rolling.
        /// </summary>
        public GameObject[] BlockingPanels;
        /// <summary>
        /// DisplayGame shows this only when the current state is UseSkillsPlaceDice.
        /// </summary>
        public HeroicDieConverter HeroicDieConverter;

        public DimmingPanel DimmingPanel;
        public MenuPanel MenuPanel;

        public TutorialManager TutorialManager;
        public StatePanel StatePanel;
        public CardGridPanel CardGridPanel;
        public Button UndoButton;
        public Image BackgroundTileImage;
        public Sprite ForestOfShadowsTileSprite;

        /// <summary>
        /// Created fresh by DisplayGame, including after Undo reloads an older game.
        /// </summary>
        public GameController GameController { get; private set; }
        /// <summary>
        /// Non-null only when the new-game container carried a campaign. It decides whether saves
        /// write the whole campaign or the single game, and whether a finished game is still saved.
        /// </summary>
        public Campaign Campaign { get; private set; }

        public bool AreHintsEnabled
        {
            get
            {
                return this.TutorialManager.AreHintsEnabled;
            }
        }

        /// <summary>
        /// Stays false until DisplayGame has finished its setup, and Undo clears it again while
        /// reloading, so Update does not feed half-built views and the undo button stays disabled.
        /// </summary>
        private bool _readyToProcess = false;
        private bool _isRegisteredForBackButton = false;
        /// <summary>
        /// Holds GameActions and Activations in the order the controller raised them; the element
        /// type is object so both kinds share one order. FindNextThingToProcess only ever starts
        /// the first entry of either kind, so entries never skip ahead of each other.
        /// </summary>
        private List<object> _pendingActionsAndActivations = new List<object>();
        /// <summary>
        /// Activations already handed to a view. They leave this list only when
        /// HandleDeactivation's view confirms deactivation, or when Undo clears everything.
        /// </summary>
        private List<Activation> _processingActivations = new List<Activation>();
        /// <summary>
        /// Actions already handed to a view; a view calls FinishProcessingGameAction to remove
        /// them. While any remain, the next state is not entered and the undo button stays
        /// disabled.
        /// </summary>
        private List<GameAction> _processingGameActions = new List<GameAction>();
        /// <summary>
        /// Rebuilt in DisplayGame from the game's hero cards; every FindDiceBox and FindDie lookup
        /// goes through this map.
        /// </summary>
        public Dictionary<HeroCard, DiceBox> ActiveDiceBoxes { get; private set; }
        /// <summary>
        /// True when at least one undo file is expected to exist; DisplayGame recomputes it from
        /// the files and ClearUndoFiles resets it.
        /// </summary>
        private bool _hasUndo = false;
        private float _debugTimeout = 5.0f;
        /// <summary>
        /// Set when a discarded card is revealed. Undo history survives that reveal until the
        /// player opens the discard pile, at which point ShowDiscardPile wipes the undo files.
        /// </summary>
        private bool _hasUnseenCardsInDiscardPile = false;
        /// <summary>
        /// SaveUndoIfNecessary writes an undo file only while this is true and then clears it.
        /// SaveIfNecessary, ClearUndoFiles and Undo set it again, so at most one undo file is
        /// written between two saves.
        /// </summary>
        private bool _hasSavedSinceLastUndoCopy = true;

        void Awake()
        {
            // Registration is tracked in _isRegisteredForBackButton so Update can give the back
            // button up while the menu is open, and OnDestroy only unregisters when still
            // registered.
            MenuController.RegisterForBackButton(this);
            _isRegisteredForBackButton = true;
        }

        void Start()
        {
            Debug.Log("GameViewController Start");
            AnalyticsHelper.LogScreenVisit("GameView");

            // These static delegates are unsubscribed in OnDestroy; otherwise a destroyed
            // controller would stay attached to the engine's log.
            Log.DebugDelegate += EngineLogDebugHandler;
            Log.WarningDelegate += EngineLogWarningHandler;
            Log.ErrorDelegate += EngineLogErrorHandler;

            this.TutorialManager.TutorialPanel.gameObject.SetActive(false);

            foreach (var panel in MainPanels)
                panel.SetActive(false);

            // Undo files left from an earlier session are removed before any can be loaded into
            // this game; the button stays off because _readyToProcess is still false.
            GameSerializer.RemoveUndoFiles();
            UpdateUndoButton();

            // The canvas stays invisible until DisplayGame fades it in over half a second after
            // the game has started.
            MainCanvasGroup.alpha = 0;
            StartCoroutine(SetupGame());
        }

        void OnDestroy()
        {
            if (_isRegisteredForBackButton == true)
            {
                MenuController.UnregisterForBackButton(this);
                _isRegisteredForBackButton = false;
            }
            Log.DebugDelegate -= EngineLogDebugHandler;
            Log.WarningDelegate -= EngineLogWarningHandler;
            Log.ErrorDelegate -= EngineLogErrorHandler;
        }

        private void EngineLogDebugHandler(string message)
        {
            Debug.Log("ENGINE DEBUG: " + message);
        }

        private void EngineLogWarningHandler(string message)
        {
            Debug.LogWarning("ENGINE WARNING: " + message);
        }

        private void EngineLogErrorHandler(string message)
        {
            Debug.LogError("ENGINE ERROR: " + message);
        }

        /// <summary>
        /// Chooses the game in priority order: a new-game container (continuing its campaign's
        /// unfinished game or building a new one), then a continue save, then the DebugHelper
        /// settings when nothing else produced a game. It then waits for DisplayGame before
        /// destroying any leftover end-game container.
        /// </summary>
        IEnumerator<object> SetupGame()
        {
            // this wait is here so that we reset the performance timer after somewhat arbitrary asynchronous
            // loading to get to this game.
            yield return null;

            Game game = null;
            bool continuingGame = false;

            string overrideContinueFile = null;

            bool shouldEnableHints = PlayerPrefsX.GetBool("EnableHints");

            Dictionary<string, Checklist> checklists = null;
            NewGameDataContainer newgame = NewGameDataContainer.Instance;

            // Evaluated before the container is consumed, so it reflects the save state at scene
            // entry; it is only used when no container exists.
            bool hasContinue = GameSerializer.HasContinue() || GameSerializer.DoesSaveFilenameExist(overrideContinueFile);

            // We are loading directly into this scene, most likely for testing.
            if (MenuController.Instance != null || DebugHelper.Instance.ContinueGame)
            {
                // A campaign whose current game is not over resumes that game as a continuation;
                // in every other case a new Game is built from the container's dungeon, heroes,
                // potions, difficulty, checklists and deck types.
                if (newgame != null)
                {
                    Debug.Log("Found new game data container");
                    if (newgame.Campaign != null)
                    {
                        Debug.Log("It's a campaign");
                        Campaign = newgame.Campaign;
                        if (Campaign.CurrentGame != null && Campaign.CurrentGame.IsGameOver == false)
                        {
                            Debug.Log("Continuing campaign game");
                            continuingGame = true;
                            game = Campaign.CurrentGame;
                        }
                    }
                    checklists = newgame.Checklists;

                    if (game == null)
                    {
                        Debug.Log("Creating new game");
                        game = new Game(newgame.Dungeon, newgame.Heroes, newgame.Potions, null,
                            newgame.Difficulty, checklists, newgame.DeckTypes.ToList());
                        // The tutorial stacks four known encounters: two random foes worth 2
                        // experience points, excluding the one identified as "Beetle", then two
                        // random perils worth 2. StackDeck puts them in that order right after its
                        // offset cards.
                        if (newgame.IsTutorial == true)
                        {
                            System.Random random = new System.Random();
                            IEnumerable<EncounterCard> initialEncounters = game.EncounterCards.Where(e => e.IsFoe == true && e.ExperiencePoints == 2 && e.Foe.Identifier != "Beetle").TakeRandom(2, random);
                            initialEncounters = initialEncounters.Concat(game.EncounterCards.Where(e => e.IsPeril == true && e.ExperiencePoints == 2).TakeRandom(2, random));
                            StackDeck(game, initialEncounters.Select(e => e.Identifier).ToArray());
                        }
                    }

                    // A fresh campaign game is added to the campaign and old feedback files are
                    // removed; a fresh non-campaign game removes any continue save, so an older
                    // game cannot be resumed in its place.
                    if (Campaign != null)
                    {
                        if (continuingGame == false)
                        {
                            Campaign.AddGame(game, checklists);
                            GameSerializer.RemoveFeedbackFiles();
                        }
                    }
                    else
                    {
                        GameSerializer.RemoveContinue();
                    }

                    // The container is consumed once; destroying it keeps a later scene load from
                    // reusing the same settings.
                    DestroyObject(newgame.gameObject);
                    newgame = null;
                }
                else if (hasContinue == true)
                {
                    // This is currently the sorta-normal case since game setup occurs in MenuController (not great).
                    // But this only handles continuing a game.
                    if (string.IsNullOrEmpty(overrideContinueFile) == false)
                    {
                        Debug.Log("DEV: Trying to load " + overrideContinueFile);
                        game = GameSerializer.LoadGame(overrideContinueFile);
                    }
                    else
                    {
                        Debug.Log("Loading continue file!");
                        game = GameSerializer.LoadContinueGame();
                    }
                    
                    // When the continue file cannot be loaded, play returns to the root menu and
                    // the coroutine ends, so nothing below runs and the canvas is never faded in.
                    if (game != null)
                    {
                        continuingGame = true;
                    }
                    else
                    {
                        // Well this is bad... we were supposed to continue but failed.
                        Debug.LogError("Failed to load continue file.");
                        Debug.Break();
                        // Go back home
                        MenuController.PopToRootViewController();
                        yield break;
                    }
                }
            }
            // Developer path, reached when neither a container nor a continue save produced a
            // game; every setting comes from DebugHelper.
            if (game == null)
            {
                // This is not necessarily the case anymore where we are directly going to the game due to menu code.
                Debug.Log("DEV: Setting up game with developer testing method");
                // So if person loads directly in the editor, let's remove a continue file because they won't know what to do with it.
                GameSerializer.RemoveContinue();
                string dungeon = DebugHelper.Instance.Dungeon;
                string[] heroes = DebugHelper.Instance.Heroes;
                int? seed = DebugHelper.Instance.RandomSeed;
                DeckType[] deckTypes = DebugHelper.Instance.DeckTypes;
                string[] potions = DebugHelper.Instance.Potions;
                // An empty or missing potion list falls back to the core game potions.
                if (potions == null || potions.Length == 0)
                {
                    // use normal potions instead of all possible potions
                    potions = GameConstants.CoreGamePotions;
                }

                // Checklists are loaded per hero, but talents, focus and basic skill are applied
                // only to the first hero's checklist.
                if (DebugHelper.Instance.EnableProgression == true)
                {
                    checklists = LoadChecklists(heroes, DebugHelper.Instance.ChecklistIdentifiers);

                    Checklist firstChecklist = checklists[heroes.First()];

                    foreach (string talentIdentifier in DebugHelper.Instance.EarnedTalents)
                    {
                        Talent talent = firstChecklist.FindTalent(talentIdentifier);
                        if (talent != null)
                        {
                            // Passing the talent's count of unchecked boxes checks every remaining
                            // box of that talent in green.
                            firstChecklist.CheckCheckboxes(talent, CheckboxColor.Green, talent.NumberOfUncheckedCheckboxes);
                        }
                        else
                        {
                            Debug.LogWarning("Could not find talent: " + talentIdentifier);
                        }
                    }

                    if (string.IsNullOrEmpty(DebugHelper.Instance.FocusIdentifier) == false)
                    {
                        firstChecklist.SetChosenFocus(DebugHelper.Instance.FocusIdentifier);
                    }

                    if (string.IsNullOrEmpty(DebugHelper.Instance.BasicSkill) == false)
                    {
                        firstChecklist.SetChosenBasicSkill(DebugHelper.Instance.BasicSkill);
                    }
                }

                game = new Game(dungeon, heroes, potions, seed, DebugHelper.Instance.Difficulty, checklists, deckTypes);

                // Debug the storage we want to fill up with stuff.
                DebugStackLocation(game, DebugHelper.Instance.InitialItems, game.HeroCards.First().ItemLocation);
                DebugStackLocation(game, DebugHelper.Instance.InitialSkills, game.HeroCards.First().SkillLocation);
                DebugStackLocation(game, DebugHelper.Instance.InitialExperienceCards, game.CurrentLevel.ExperienceLocation);
                DebugStackLocation(game, DebugHelper.Instance.InitialPotions, game.IdentifiedPotions);

                // Runs after the storage moves above, so cards already taken out of the deck
                // cannot be chosen as offset cards.
                StackDeck(game, DebugHelper.Instance.InitialEncounters);

                // A developer game uses DebugHelper's hint setting instead of the stored
                // preference.
                shouldEnableHints = DebugHelper.Instance.EnableHints;
                if (DebugHelper.Instance.ResetHints == true)
                {
                    PlayerPrefsX.DeleteKey("HintState");
                }
                

                // Entry i adds wounds to hero i; entries beyond the number of heroes are ignored
                // because ElementAtOrDefault returns null for them.
                for (int i = 0; i < DebugHelper.Instance.InitialDamage.Length; i++)
                {
                    HeroCard hc = game.HeroCards.ElementAtOrDefault(i);
                    if (hc != null)
                    {
                        hc.AdjustWounds(DebugHelper.Instance.InitialDamage[i]);
                    }
                }

                // Poison moves from the general supply to the hero, so the total stays constant:
                // an entry of 2 gives that hero 2 tokens and takes 2 from the supply.
                for (int i = 0; i < DebugHelper.Instance.InitialPoison.Length; i++)
                {
                    HeroCard hc = game.HeroCards.ElementAtOrDefault(i);
                    if (hc != null)
                    {
                        hc.TokenLocation.SetPoisonTokenCount(DebugHelper.Instance.InitialPoison[i]);
                        game.GeneralSupply.AdjustPoisonTokens(-DebugHelper.Instance.InitialPoison[i]);
                    }
                }

                game.SetCurrentLevelNumber(DebugHelper.Instance.InitialLevel);
                // A floor of 4 or more jumps straight to the boss; otherwise the floor is raised
                // one step at a time, and a requested floor at or below the current one changes
                // nothing.
                if (DebugHelper.Instance.InitialFloor >= 4)
                {
                    // Set to boss
                    game.SetCurrentChallenge(game.DungeonCard.Boss);
                }
                else
                {
                    while (game.DungeonCard.CurrentFloorNumber < DebugHelper.Instance.InitialFloor)
                    {
                        game.DungeonCard.IncreaseDungeonFloor();
                    }
                }

                // Each pass moves the second card from the top into the discard pile, leaving the
                // top card where it is; once the deck holds a single card the remaining passes do
                // nothing.
                for (int i = 0; i < DebugHelper.Instance.DiscardExtraCards; i++)
                {
                    // keep the beetle on the top of the deck
                    if (game.Deck.NumberOfCards > 1)
                    {
                        Card card = game.Deck.Cards.Skip(1).First();
                        game.Deck.RemoveCard(card);
                        game.Discard.AddCard(card, false);
                    }
                }
            }

            if (game != null)
            {
                ODDAnalyticsHelper.LogGameStart(game, continuingGame);
                // Hint state is set before DisplayGame, so the tutorial checks in Update and in
                // the handlers already see the final setting.
                this.TutorialManager.EnableHints(shouldEnableHints);

                if (game.IsForestOfShadowsMode)
                {
                    BackgroundTileImage.sprite = ForestOfShadowsTileSprite;
                }

                // Waiting here lets the end-game container be destroyed only after the game is
                // fully displayed.
                yield return StartCoroutine(DisplayGame(game, continuingGame));
            }
            
            // We destroy these if they were setup by a prior view controller in the
            // MenuController.
            if (EndGameDataContainer.Instance != null)
            {
                Destroy(EndGameDataContainer.Instance);
            }
        }

        /// <summary>
        /// Also run by Undo with the reloaded game. It wires controller events, binds dice boxes to
        /// heroes, configures panels and music, waits one frame for the hero panels' dice boxes,
        /// restores dice, starts the game and only then lets Update process interactions.
        /// </summary>
        IEnumerator<object> DisplayGame(Game game, bool continuingGame)
        {
            GameController = new GameController(game);
            GameController.OnWillPerformActionInvoker += HandleWillPerformAction;
            GameController.OnDidPerformActionInvoker += HandleDidPerformAction;
            GameController.OnActivationInvoker += HandleActivation;
            GameController.OnDeactivationInvoker += HandleDeactivation;
            GameController.OnSuggestSaveInvoker += HandleSuggestSave;

            // Handle the dice boxes based on interface differences.
            // Non-loop version.
            if (game.HeroCards.Count() == 1)
            {
                this.ActiveDiceBoxes = new Dictionary<HeroCard, DiceBox>();
                this.ActiveDiceBoxes[game.HeroCards.First()] = this.DiceBox1P;
                this.HeroesPanel.HeroPanels[0].DiceBox = DiceBox1P;
            }
            else
            {
                this.ActiveDiceBoxes = new Dictionary<HeroCard, DiceBox>();
                for (int i = 0; i < game.HeroCards.Count(); i++)
                {
                    this.ActiveDiceBoxes[game.HeroCards.ElementAt(i)] = this.DiceBoxes2P[i];
                    this.HeroesPanel.HeroPanels[i].DiceBox = DiceBoxes2P[i];
                }
            }
            foreach (DiceBox db in this.ActiveDiceBoxes.Values)
            {
                // These callbacks let each box ask this controller whether a die may be dragged
                // and whether rolling is allowed right now.
                db.CheckDieMovableHandler = new GameDie.CheckDieMovable(CheckDieMovableHandler);
                db.CanRollDiceHandler = new Func<bool>(CanRollHandler);
            }


            this.EncounterPanel.ConfigureForHeroes(GameController.NumberOfHeroes, false);
            this.DiceSupplyPanel.Configure(GameController.GeneralSupply);
            this.ExplorationPanel.ConfigureWithGame(GameController);
            this.LevelPanel.Configure(this.GameController.CurrentLevelController);
            this.PotionPanel.Configure(GameController);
            this.HeroicDieConverter.gameObject.SetActive(game.CurrentState != null && game.CurrentState.StateType == StateType.UseSkillsPlaceDice);
            this.StatePanel.DisplayState(GameController.Game.CurrentState, true);

            string musicID = null;

            // Music choice: a boss gets a boss track, with a separate track for the
            // "ForestOfShadows" expansion; otherwise the dungeon identifier gets "-Encounter"
            // appended when an encounter card is active and "-Hallway" when not.
            if(GameController.IsCurrentChallengeBoss())
            {
                this.HourglassView.gameObject.SetActive(false);
                this.BossFightPanel.Configure(GameController.DungeonCardController);
                if(GameController.DungeonCardController.ExpansionIdentifier == "ForestOfShadows") musicID = "BossBattle-ForestOfShadows";
                else musicID = "BossBattle";
            }
            else
            {
                this.BossFightPanel.SidePanel.SetActive(false);
                this.HourglassView.gameObject.SetActive(true);
                this.HourglassView.Configure(GameController);

                if (GameController.CurrentEncounterCardController != null)
                {
                    this.EncounterPanel.ConfigureWithCard(GameController.CurrentEncounterCardController, GameController.DungeonCardController);
                    musicID = game.DungeonCard.Identifier + "-Encounter";
                }
                else
                {
                    musicID = game.DungeonCard.Identifier + "-Hallway";
                }
            }
            if(musicID != null)
            {
                MusicHelper.EnsureMusicIsPlaying(musicID);
            }
            // Runs after the encounter and boss panels are configured, so the panel turned on
            // already shows the current card.
            ShowActivePanel(continuingGame);

            this.HeroesPanel.Configure(GameController.HeroCardControllers);

            // HeroPanel instantiates DiceBox, so we have to wait a frame for that to occur.
            yield return null;

            // Pool dice and placed dice are only restored outside the ClaimLoot state; stored dice
            // are added in every state.
            this.HeroesPanel.AddStoredDice();
            if (game.CurrentState != null && game.CurrentState.StateType != StateType.ClaimLoot)
            {
                foreach (KeyValuePair<HeroCard, DiceBox> kvp in this.ActiveDiceBoxes)
                {
                    kvp.Value.SpawnPoolDice(kvp.Key.DicePool.Dice);
                }
                if(GameController.CurrentEncounterCardController != null)
                {
                    this.EncounterPanel.CardView.ChallengeView.AddPlacedDice(this.ActiveDiceBoxes);
                    this.EncounterPanel.DungeonCardView.ChallengeView.AddPlacedDice(this.ActiveDiceBoxes);
                }
                if (GameController.IsCurrentChallengeBoss())
                {
                    this.BossFightPanel.DungeonCardView.ChallengeView.AddPlacedDice(this.ActiveDiceBoxes);
                }
            }

            // Start game
            GameController.StartGame(continuingGame, true);

            // The fade starts after StartGame, so the screen appears with the game already
            // running.
            MainCanvasGroup.DOFade(1.0f, 0.5f);

            // Undo availability comes from the files on disk; after an Undo this reflects any
            // older undo files still left.
            string nextUndo = GameSerializer.GetLastUndoFileName();
            this._hasUndo = nextUndo != null;
            // From here on, Update may call ProcessGameInteractions.
            _readyToProcess = true;
            this.UpdateUndoButton();
        }

        /// <summary>
        /// Pairs heroes and checklist identifiers by position, so checklistIdentifiers needs at
        /// least as many entries as heroes. A hero whose checklist comes back null is simply
        /// missing from the dictionary.
        /// </summary>
        private Dictionary<string, Checklist> LoadChecklists(IEnumerable<string> heroes, IEnumerable<string> checklistIdentifiers)
        {
            Dictionary<string, Checklist> dictionary = new Dictionary<string, Checklist>();
            for (int i = 0; i < heroes.Count(); i++)
            {
                string hero = heroes.ElementAt(i);
                string identifier = checklistIdentifiers.ElementAt(i);
                Checklist checklist = GameSerializer.LoadOrCreateChecklist(hero, identifier);
                if (checklist != null)
                {
                    dictionary[hero] = checklist;
                }
            }
            return dictionary;
        }

        /// <summary>
        /// A back press gives up back-button registration, opens the menu and waits for it to close
        /// before registering again. The Android menu button toggles the menu. Interactions are
        /// processed only when the tutorial allows it, a controller exists, setup has finished and
        /// no blocking panel is active.
        /// </summary>
        void Update()
        {
            if (MenuController.ShouldGoBack(this))
            {
                MenuController.UnregisterForBackButton(this);
                this._isRegisteredForBackButton = false;
                ShowMenu();
                this.StartCoroutine(WaitForMenuToClose());
            }
            else if (AndroidHelper.IsMenuButtonPressed())
            {
                if(this.MenuPanel.gameObject.activeSelf) { HideMenu(); }
                else { ShowMenu(); }
            }

            bool blockersActive = this.BlockingPanels.Any(g => g.activeSelf);

            _debugTimeout -= Time.deltaTime;

            if (AreHintsEnabled == false || this.TutorialManager.TutorialPanel.CanGameProceed())
            {
                if (GameController != null && _readyToProcess && blockersActive == false)
                {
                    this.ProcessGameInteractions();
                }
            }
        }

        public void ShowMenu()
        {
            this.MenuPanel.gameObject.SetActive(true);
        }

        public void HideMenu()
        {
            this.MenuPanel.gameObject.SetActive(false);
        }

        IEnumerator<object> WaitForMenuToClose()
        {
            // Polled once per frame until the menu is hidden by any means.
            while (this.MenuPanel.gameObject.activeSelf == true)
            {
                yield return null;
            }

            // When the back button press is canceled, we need to re-acquire it.
            if (_isRegisteredForBackButton == false)
            {
                MenuController.RegisterForBackButton(this);
                _isRegisteredForBackButton = true;
            }
        }

        /// <summary>
        /// Compares model values with what the views show and logs a warning for each mismatch:
        /// deck and discard counts or stairs tokens, every hero's damage and poison tokens, and the
        /// boss's wounds. Nothing is changed.
        /// </summary>
        void DebugSanityCheck()
        {
            // Verify we have synced the tokens to the model
            GameController gc = GameController;

            if (gc.IsCurrentChallengeBoss() == false)
            {
                // One card is left out of the count, so a deck down to its last card is expected
                // to show the stairs view with its tokens instead of a number.
                int cardsInDeck = gc.Deck.NumberOfCards - 1;
                int cardsInDiscard = gc.Discard.NumberOfCards;
                if (cardsInDeck == 0)
                {
                    if (HourglassView.StairsCardView.gameObject.activeSelf == false)
                    {
                        Debug.LogWarning("Stairs view should be visible!");
                    }

                    int numTokens = HourglassView.StairsCardView.NumberOfVisibleDamageTokens();

                    if (gc.NumberOfStairsTokens != numTokens)
                    {
                        Debug.LogWarningFormat("Stairs should show {0} tokens but it has {1} tokens", gc.NumberOfStairsTokens, numTokens);
                    }
                }
                else
                {
                    if (cardsInDeck != int.Parse(HourglassView.DeckCountLabel.text))
                    {
                        Debug.LogWarningFormat("Hourglass should show deck = {0} but it has deck = {1}", cardsInDeck, HourglassView.DeckCountLabel.text);
                    }
                    if (cardsInDiscard != int.Parse(HourglassView.DiscardCountLabel.text))
                    {
                        Debug.LogWarningFormat("Hourglass should show discard = {0} but it has discard = {1}", cardsInDiscard, HourglassView.DiscardCountLabel.text);
                    }
                }
            }

            

            foreach (HeroCardController heroCC in gc.HeroCardControllers)
            {
                HeroPanel hp = this.HeroesPanel.FindHeroPanel(heroCC);

                int numDamageTokens = hp.NumberOfVisibleDamageTokens();
                int woundsOnHero = heroCC.Wounds;
                // For the hero matching this identifier constant, the damage tokens shown are
                // compared with the damage its heroic feat prevented this turn or round instead of
                // its wounds.
                if (heroCC.Identifier == Engine.Constants.CalianaHeroIdentifier)
                {
                    woundsOnHero = (heroCC.HeroicFeatController as WhimsicalityHeroicFeatController).GetAmountOfDamagePreventedThisTurnOrRound();
                }

                if (woundsOnHero != numDamageTokens)
                {
                    Debug.LogWarningFormat("Hero {2} should show {0} damage tokens but it has {1} tokens", woundsOnHero, numDamageTokens, heroCC.Identifier);
                }

                int numPoisonTokens = hp.NumberOfVisiblePoisonTokens();
                int poisonOnHero = heroCC.NumberOfPoisonTokens;
                if (numPoisonTokens != poisonOnHero)
                {
                    Debug.LogWarningFormat("Hero {2} should show {0} poison tokens but it has {1} tokens", poisonOnHero, numPoisonTokens, heroCC.Identifier);
                }
            }
            if (gc.IsCurrentChallengeBoss())
            {
                DungeonCardView dcv = BossFightPanel.DungeonCardView;
                int numDamageTokens = dcv.NumberOfVisibleDamageTokens();



                if (gc.DungeonCardController.BossController.Wounds != numDamageTokens)
                {
                    Debug.LogWarningFormat("Boss should show {0} tokens but it has {1} tokens", gc.DungeonCardController.BossController.Wounds, numDamageTokens);
                }
            }
        }

        /// <summary>
        /// Matching uses Contains, so a partial identifier picks the first deck card whose
        /// identifier includes it. Empty entries are skipped, and an unmatched entry only logs a
        /// warning.
        /// </summary>
        void DebugStackLocation(Game game, string[] identifiers, Location location)
        {
            if (identifiers.Length > 0)
            {
                foreach (string identifier in identifiers)
                {
                    if (string.IsNullOrEmpty(identifier) == false)
                    {
                        Card card = game.Deck.Cards.FirstOrDefault(c => c.Identifier.Contains(identifier));
                        if (card != null)
                        {
                            game.Deck.RemoveCard(card);
                            location.AddCard(card, false);
                        }
                        else
                        {
                            Debug.LogWarningFormat("Could not find card: {0} - you should enter an encounter card identifier", identifier);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Puts the requested encounters near the top of the deck, after a few offset cards. The
        /// offset cards are the first deck cards that are neither requested nor stairs: 2 by
        /// default, 7 in "DragonsCave" and 3 in "HydrasReef". Each requested identifier must be in
        /// the deck, because First throws otherwise.
        /// </summary>
        void StackDeck(Game game, string[] initialEncounters)
        {
            if (initialEncounters.Length > 0)
            {
                // Special condition: Josette's heroic feat might be tested in setup.
                // Note: It doesn't hurt anything if this isn't the level, it's just "wasted effort".
                int numberOfStaircaseCardsBeforeVariableEncounter = 2;
                if (game.DungeonCard.Identifier == "DragonsCave")
                {
                    numberOfStaircaseCardsBeforeVariableEncounter += 5;
                }
                else if (game.DungeonCard.Identifier == "HydrasReef")
                {
                    numberOfStaircaseCardsBeforeVariableEncounter += 1;
                }

                List<Card> otherStaircaseCards = game.Deck.Cards.Where(c => initialEncounters.Contains(c.Identifier) == false && c.IsStairs == false).Take(numberOfStaircaseCardsBeforeVariableEncounter).ToList();
                IEnumerable<Card> debugEncounters = initialEncounters.Select(i => game.Deck.Cards.First(c => c.Identifier == i));
                IEnumerable<Card> newOrder = otherStaircaseCards.Concat(debugEncounters);
                // Placing cards on top in reverse order leaves the deck's top-down order equal to
                // newOrder. With the default offset that is other1, other2, then the encounters in
                // the order requested.
                foreach (Card card in newOrder.Reverse())
                {
                    game.Deck.SetTopCard(card);
                }
            }
        }

        /// <summary>
        /// A finished game is saved only in a campaign. Any save re-arms undo copying, so the next
        /// activation that proceeds may write a fresh undo file.
        /// </summary>
        public void SaveIfNecessary()
        {
            Game game = this.GameController.Game;
            // Only save if the game is over if we are playing a campaign (implies there is a following game).
            bool shouldSave = true;
            if (game.IsGameOver == true && this.Campaign == null)
            {
                shouldSave = false;
            }
            if (shouldSave == true)
            {
                _hasSavedSinceLastUndoCopy = true;
                if (this.Campaign == null)
                {
                    GameSerializer.SaveForContinue(game);
                }
                else
                {
                    GameSerializer.SaveForContinue(this.Campaign);
                }
            }
        }

        /// <summary>
        /// Later checks override earlier ones. The exploration panel is the default; states after
        /// OpenDoor, or OpenDoor itself when continuing, use the encounter panel; ClaimLoot uses
        /// the loot panel; game over returns to exploration; a boss challenge overrides everything.
        /// Without a state controller the exploration panel is shown.
        /// </summary>
        public void ShowActivePanel(bool continuingGame = false)
        {
            if (this.GameController != null)
            {
                StateController cc = GameController.CurrentStateController;
                GameObject panelToShow = this.ExplorationPanel.gameObject;
                if (cc != null)
                {
                    Debug.Log("Current state: " + cc.State);
                    // This relies on the declaration order of StateType: every state declared
                    // after OpenDoor counts as being inside an encounter.
                    if (cc.StateType > StateType.OpenDoor)
                    {
                        panelToShow = this.EncounterPanel.gameObject;
                    }
                    if (continuingGame && cc.StateType == StateType.OpenDoor)
                    {
                        // Hourglass doesn't render when a hallway... so it looks weird if you show the exploration panel here.
                        panelToShow = this.EncounterPanel.gameObject;
                    }
                    if (cc.StateType == StateType.ClaimLoot)
                    {
                        panelToShow = this.LootPanel.gameObject;
                        // When the encounter card already sits in the discard pile, the loot panel
                        // also shows that looting is prevented.
                        if (GameController.CurrentEncounterCardController.OwnerLocationController.IsDiscard == true)
                        {
                            this.LootPanel.LootingPreventedIndicator.SetActive(true);
                        }
                    }
                    if (GameController.IsGameOver)
                    {
                        panelToShow = this.ExplorationPanel.gameObject;
                    }

                    if(GameController.IsCurrentChallengeBoss())
                    {
                        // If in the boss, show the boss panel.
                        panelToShow = this.BossFightPanel.gameObject;
                    }
                }

                foreach (var panel in MainPanels)
                    panel.SetActive(false);

                Debug.Log("Showing active panel: " + panelToShow.name, panelToShow);
                panelToShow.SetActive(true);
            }
        }

        /// <summary>
        /// Builds a one-line summary of pending and processing work by type name, with activations
        /// also showing their instance identifiers, and logs it infrequently under a fixed key.
        /// </summary>
        private void LogInteractions()
        {
            // Process GameActions
            IEnumerable<Activation> pendingActivations = _pendingActionsAndActivations.Where(a => a is Activation).Cast<Activation>();
            IEnumerable<GameAction> pendingGameActions = _pendingActionsAndActivations.Where(a => a is GameAction).Cast<GameAction>();

            string message = string.Format("Interactions: {0}/{1} actions, {2}/{3} activations", pendingGameActions.Count(), _processingGameActions.Count, pendingActivations.Count(), _processingActivations.Count);
            if (pendingGameActions.Count() > 0)
            {
                message += ". Pending actions: " + pendingGameActions.Select(a => a.GetType().Name).ToRecursiveString(", ");
            }
            if (_processingGameActions.Count > 0)
            {
                message += ". Processing actions: " + _processingGameActions.Select(a => a.GetType().Name).ToRecursiveString(", ");
            }
            if (pendingActivations.Count() > 0)
            {
                message += ". Pending activations: " + pendingActivations.Select(a => a.GetType().Name + "_" + a.InstanceIdentifier).ToRecursiveString(", ");
            }
            if (_processingActivations.Count > 0)
            {
                message += ". Processing activations: " + _processingActivations.Select(a => a.GetType().Name + "_" + a.InstanceIdentifier).ToRecursiveString(", ");
            }
            DebugX.LogInfrequent("LogInteractions", message);
        }

        /// <summary>
        /// Handles at most one queue entry per frame. Persistent activations do not hold back the
        /// next state: once the queue, the non-persistent processing activations and the processing
        /// actions are all empty, EnterNextState runs, but only when the game is not over, the
        /// controller is ready and no die is still being animated.
        /// </summary>
        private void ProcessGameInteractions()
        {
            UpdateUndoButton();

            IEnumerable<Activation> processingActivationsWithDisplayPriority = _processingActivations.Where(a => a.IsPersistent == false);

            if (_pendingActionsAndActivations.Count == 0 && processingActivationsWithDisplayPriority.Count() == 0 && _processingGameActions.Count == 0)
            {
                if (GameController.IsGameOver == false && GameController.IsReadyToEnterNextState == true &&
                    GameActionViewFactory.GetComponent<MoveDieActionView>().IsAnimatingDie == false)
                {
                    Debug.Log("Calling EnterNextState, there are no more activations or actions.");
                    GameController.EnterNextState();
                }
                return;
            }


            Activation nextActivation;
            GameAction nextGameAction;
            FindNextThingToProcess(out nextActivation, out nextGameAction);
            // The entry is moved into the processing list before its view activates, so anything
            // the view triggers during Activate already sees it as processing.
            if (nextActivation != null)
            {
                DebugX.LogFormat(DebugX.Level.Beta, "Processing activation: {0}", nextActivation);
                _pendingActionsAndActivations.Remove(nextActivation);
                _processingActivations.Add(nextActivation);

                ActivationView av = ActivationViewFactory.GetViewForActivation(nextActivation, this);
                if (av != null)
                {
                    av.Activate(nextActivation);
                }

                if (AreHintsEnabled == true)
                {
                    this.TutorialManager.HandleActivation(nextActivation);
                }
            }
            else if (nextGameAction != null)
            {
                DebugX.LogFormat(DebugX.Level.Beta, "Processing action: {0}", nextGameAction);
                _pendingActionsAndActivations.Remove(nextGameAction);
                _processingGameActions.Add(nextGameAction);

                // Undo history is checked before the view shows the action, so information the
                // action reveals clears undo files before the player sees it.
                this.ClearUndoFilesIfNecessary(nextGameAction);

                GameActionView gav = GameActionViewFactory.GetViewForAction(nextGameAction, this);
                if (gav != null)
                {
                    gav.DidPerformAction(nextGameAction);
                }

                if (AreHintsEnabled == true)
                {
                    this.TutorialManager.HandleDidPerformGameAction(nextGameAction);
                }
            }
        }

        // There can never be conflicting activations.
        // But activations can conflict with game actions.
        // But game actions can never conflict with game actions.
        // But the tutorial manager still might want to learn about a subsequent game action.
        private bool FindNextThingToProcess(out Activation nextActivation, out GameAction nextGameAction)
        {
            // Only the first queued GameAction or Activation is considered. An activation starts
            // when the factory allows it alongside current work; an action starts when nothing is
            // processing or it can be shown alongside every processing action. If the head cannot
            // start, the search stops and nothing behind it is tried.
            nextActivation = null;
            nextGameAction = null;

            bool foundPendingThings = false;

            foreach (object thingToProcess in _pendingActionsAndActivations)
            {
                foundPendingThings = false;
                if (thingToProcess is Activation)
                {
                    Activation pendingActivation = thingToProcess as Activation;
                    if (ActivationViewFactory.CanActivateSimultaneously(pendingActivation, _processingActivations, _processingGameActions))
                    {
                        nextActivation = pendingActivation;
                        return true;
                    }
                    else
                    {
                        foundPendingThings = true;
                        break;
                    }
                }
                else if (thingToProcess is GameAction)
                {
                    GameAction action = thingToProcess as GameAction;
                    if (_processingGameActions.Count == 0 || _processingGameActions.All(a => GameActionViewFactory.CanShowSimultaneously(a, action) == true))
                    {
                        nextGameAction = action;
                        return true;
                    }
                    else
                    {
                        foundPendingThings = true;
                        break;
                    }
                }
            }

            // Reached only when no entry of either kind was examined although the queue is not
            // empty, and logged infrequently.
            if (foundPendingThings == false && _pendingActionsAndActivations.Count > 0 && nextActivation == null && nextGameAction == null)
            {
                string all = _pendingActionsAndActivations.Select(a => a.GetType().Name).ToRecursiveString(", ");
                DebugX.LogFormatInfrequent("FindNextThingToProcess", "FindNextThingToProcess: Didn't process anything. Pending: {0}", all);
            }

            return false;
        }

        /// <summary>
        /// Called by a view when it finishes showing an action. Until every processing action is
        /// finished, the next state is not entered and the undo button stays disabled.
        /// </summary>
        public void FinishProcessingGameAction(GameAction action)
        {
            if (_processingGameActions.Contains(action))
            {
                _processingGameActions.Remove(action);
            }

            if (AreHintsEnabled == true)
            {
                this.TutorialManager.HandleFinishProcessingGameAction(action);
            }
        }

        /// <summary>
        /// Called before an activation proceeds, as ReturnAllDice shows. An activation that reveals
        /// information other than a discarded card wipes undo history and writes no new undo file;
        /// any other activation may write an undo file first.
        /// </summary>
        public void WillProceedWithActivation(Activation activation)
        {
            bool isDangerousActivation = this.ClearUndoFilesIfNecessary(activation);
            if(isDangerousActivation == false)
            {
                SaveUndoIfNecessary();
            }
        }

        /// <summary>
        /// After one activation proceeds, every processing activation's view is refreshed, because
        /// a step can change what the others show.
        /// </summary>
        public void ProceededWithActivation(Activation activation)
        {
            this.UpdateActivationViewDisplays();
        }

        public void UpdateActivationViewDisplays()
        {
            foreach (Activation activation in _processingActivations)
            {
                ActivationView av = ActivationViewFactory.GetViewForActivation(activation, this);
                if (av != null)
                {
                    av.UpdateDisplay(activation);
                }
            }
        }

        /// <summary>
        /// Writes at most one undo file per save; _hasSavedSinceLastUndoCopy is cleared here and
        /// set again by the next save or undo reset.
        /// </summary>
        private void SaveUndoIfNecessary()
        {
            if (_hasSavedSinceLastUndoCopy == true)
            {
                GameSerializer.SaveNextUndoFile(this.Campaign != null);
                _hasSavedSinceLastUndoCopy = false;
                _hasUndo = true;
                UpdateUndoButton();
            }
        }

        // This activation doesn't require a proceed to have a side effect.
        // Instead, it needs to be responded to.
        // It's up to the activation view factory to implement whether these are important to use or not.
        public bool ClearUndoFilesIfNecessary(Activation activation)
        {
            // No reveal type means no effect. A revealed discarded card only marks the discard
            // pile as unseen. Any other reveal type wipes undo files and returns true.
            bool resetUndo = false;
            if (activation.RevealedInformationType.HasValue)
            {
                switch (activation.RevealedInformationType.Value)
                {
                    case RevealInformationType.DiscardedCard:
                        _hasUnseenCardsInDiscardPile = true;
                        break;
                    default:
                        resetUndo = true;
                        break;
                }
            }

            if (resetUndo)
            {
                DebugX.LogFormat(DebugX.Level.Beta, "Clearing undo files because of {1}, activation {0}", activation, activation.RevealedInformationType);
                ClearUndoFiles();
            }
            return resetUndo;
        }

        // This action doesn't require a proceed to have a side effect (break undo).
        // Instead, it needs to be responded to.
        // It's up to the game action view view factory to implmenet whether these are important to use or not.
        private bool ClearUndoFilesIfNecessary(GameAction action)
        {
            // Same rule as the activation overload, applied to actions as they start processing.
            bool resetUndo = false;
            if (action.RevealInformationType.HasValue)
            {
                switch (action.RevealInformationType.Value)
                {
                    case RevealInformationType.DiscardedCard:
                        _hasUnseenCardsInDiscardPile = true;
                        break;
                    default:
                        resetUndo = true;
                        break;
                }
            }

            if (resetUndo)
            {
                DebugX.LogFormat(DebugX.Level.Beta, "Clearing undo files because of {1}, action {0}", action, action.RevealInformationType);
                ClearUndoFiles();
            }
            return resetUndo;
        }

        /// <summary>
        /// Besides deleting the files, this re-arms undo copying and forgets unseen discards, since
        /// no undo file that could hide them remains.
        /// </summary>
        private void ClearUndoFiles()
        {
            GameSerializer.RemoveUndoFiles();
            _hasUndo = false;
            _hasSavedSinceLastUndoCopy = true;
            _hasUnseenCardsInDiscardPile = false;
            UpdateUndoButton();
        }

        /// <summary>
        /// Undo is offered only after setup, when an undo file exists, no action is being shown and
        /// no die is being animated.
        /// </summary>
        private void UpdateUndoButton()
        {
            bool enabled = _readyToProcess && _hasUndo && _processingGameActions.Count() == 0;

            if(enabled == true)
            {
                MoveDieActionView mdav = GameActionViewFactory.GetComponent<MoveDieActionView>();
                enabled &= (!mdav.IsAnimatingDie);
            }

            this.UndoButton.interactable = enabled;
        }

        /// <summary>
        /// Reloads the newest undo file. If nothing can be loaded, nothing changes; otherwise every
        /// queued and processing activation is deactivated in its view, all queues and dice are
        /// cleared, the continue save is overwritten with the loaded game, and DisplayGame rebuilds
        /// the screen from it.
        /// </summary>
        public void Undo()
        {
            if (_readyToProcess == false)
            {
                return;
            }

            string undoFilename = GameSerializer.GetLastUndoFileName();
            if (undoFilename != null)
            {
                Game loadedGame = GameSerializer.LoadGame(undoFilename, false);
                if (loadedGame != null)
                {
                    // The loaded file is deleted, so the next Undo goes one step further back.
                    GameSerializer.DeleteSaveFilename(undoFilename, false);
                    this._readyToProcess = false;
                    this._processingGameActions.Clear();
                    foreach (Activation activation in _processingActivations)
                    {
                        ActivationView av = ActivationViewFactory.GetViewForActivation(activation, this);
                        if (av != null)
                        {
                            av.Deactivate(activation);
                        }
                    }
                    this._processingActivations.Clear();

                    foreach (object toProcess in _pendingActionsAndActivations)
                    {
                        if (toProcess is Activation)
                        {
                            ActivationView av = ActivationViewFactory.GetViewForActivation(toProcess as Activation, this);
                            if (av != null)
                            {
                                av.Deactivate(toProcess as Activation);
                            }
                        }
                    }
                    this._pendingActionsAndActivations.Clear();

                    // Return all dice from all boxes
                    foreach (DiceBox box in this.ActiveDiceBoxes.Values)
                    {
                        box.CleanupAllDice();
                    }

                    // Re-arms undo copying, so the first activation after the reload can write a
                    // fresh undo file.
                    _hasSavedSinceLastUndoCopy = true;
                    if (this.Campaign != null)
                    {
                        Campaign.ReplaceCurrentGame(loadedGame);
                        GameSerializer.SaveForContinue(Campaign);
                    }
                    else
                    {
                        GameSerializer.SaveForContinue(loadedGame);
                    }

                    this.StartCoroutine(DisplayGame(loadedGame, true));
                }
            }
        }

        /// <summary>
        /// Not queued: the view is told before the engine performs the action, unlike
        /// HandleDidPerformAction, whose actions wait in the queue.
        /// </summary>
        private void HandleWillPerformAction(GameAction action)
        {
            GameActionView gav = GameActionViewFactory.GetViewForAction(action, this);
            if (gav != null)
            {
                gav.WillPerformAction(action);
            }

            if (AreHintsEnabled == true)
            {
                this.TutorialManager.HandleWillPerformGameAction(action);
            }
        }

        /// <summary>
        /// Queued for ProcessGameInteractions. Whichever consequences panel is visible is refreshed
        /// at once rather than when the action is shown.
        /// </summary>
        private void HandleDidPerformAction(GameAction action)
        {
            DebugX.LogFormat(DebugX.Level.Beta, "HandleDidPerformAction: {0}", action);
            _pendingActionsAndActivations.Add(action);

            // Also update known information of consequences panel whenever the game has updated interactions.
            if (this.EncounterPanel.gameObject.activeSelf == true)
            {
                this.EncounterPanel.ConsequencesPanel.Configure(action.GameController);
            }
            if (this.BossFightPanel.gameObject.activeSelf == true)
            {
                this.BossFightPanel.ConsequencesPanel.Configure(action.GameController);
            }
        }

        private void HandleActivation(Activation activation)
        {
            DebugX.LogFormat(DebugX.Level.Beta, "HandleActivation: {0}", activation);
            _pendingActionsAndActivations.Add(activation);
        }

        /// <summary>
        /// A pending activation is just dropped. A processing one leaves the list only if its view
        /// confirms deactivation; otherwise it stays processing and keeps blocking as before.
        /// </summary>
        private void HandleDeactivation(Activation activation)
        {
            DebugX.LogFormat(DebugX.Level.Beta, "HandleDeactivation: {0}", activation);
            if (_pendingActionsAndActivations.Contains(activation))
            {
                _pendingActionsAndActivations.Remove(activation);
            }

            if (_processingActivations.Contains(activation))
            {
                ActivationView av = ActivationViewFactory.GetViewForActivation(activation, this);
                if (av != null)
                {
                    bool didDeactivate = av.Deactivate(activation);
                    if (didDeactivate == true)
                    {
                        _processingActivations.Remove(activation);
                    }
                }
            }
            else
            {
                Debug.LogWarningFormat("HandleDeactivation: activation is not in _processingActivations: {0}", activation);
            }
        }

        /// <summary>
        /// Engine save requests go through SaveIfNecessary, so a finished game outside a campaign
        /// is not saved.
        /// </summary>
        private void HandleSuggestSave()
        {
            SaveIfNecessary();
        }

        /// <summary>
        /// Checks run in order and the first reason found is returned: dimming panel, tutorial
        /// step, blocking panels, a challenge-box die held by a disabled activation, rolling, then
        /// a move already underway for this die. Only then does the engine decide.
        /// </summary>
        private CannotMoveDieReason? CheckDieMovableHandler(Die die)
        {
            if(this.DimmingPanel.gameObject.activeSelf == true)
            {
                return CannotMoveDieReason.DimmingPanelActive;
            }

            if (AreHintsEnabled == true && this.TutorialManager.TutorialPanel.CanGameProceed() == false)
            {
                return CannotMoveDieReason.TutorialPanelActive;
            }

            bool blockersActive = this.BlockingPanels.Any(g => g.activeSelf);
            if (blockersActive == true)
            {
                return CannotMoveDieReason.BlockingPanelActive;
            }

            // A die on a challenge box is refused only when a disabled ChallengeBoxActivation
            // currently processing holds it; dice popped off a gem this way become movable again
            // once that activation is re-enabled or ends.
            if (die.OwnerLocation.IsChallengeBox == true)
            {
                // We need dice "popped off" of the challenge gem to be movable once again.
                // Locked dice and such will still return the dice.
                IEnumerable<ChallengeBoxActivation> diceReturnClicks = _processingActivations.Where(a => a.IsEnabled == false && a is ChallengeBoxActivation).Cast<ChallengeBoxActivation>();
                ChallengeBoxActivation activationInProcess = diceReturnClicks.FirstOrDefault(a => a.ChallengeBoxController.Dice.Contains(die));
                if (activationInProcess != null)
                {
                    return CannotMoveDieReason.OnDisabledActivation;
                }
            }

            // Any processing roll activation or any box still rolling blocks every die, not just
            // the rolling ones.
            if(_processingActivations.Any(a => a is RollDiceActivation) || ActiveDiceBoxes.Values.Any(d => d.RollingInProgress == true))
            {
                return CannotMoveDieReason.RollingDice;
            }

            // A die with a move action either queued or being shown cannot be dragged again until
            // that move is processed.
            if(_processingGameActions.Any(a => a is MoveDieAction && (a as MoveDieAction).DieBeingMoved == die) ||
                _pendingActionsAndActivations.Any(a => a is MoveDieAction && (a as MoveDieAction).DieBeingMoved == die))
            {
                return CannotMoveDieReason.MovingDice;
            }

            return this.GameController.IsDieMovable(die);
        }

        /// <summary>
        /// Only the blocking panels gate rolling; the tutorial and the dimming panel do not.
        /// </summary>
        private bool CanRollHandler()
        {
            bool blockersActive = this.BlockingPanels.Any(g => g.activeSelf);
            if (blockersActive == true)
            {
                return false;
            }

            return true;
        }

        // For the spark action, because not all are in the current challenge
        public ChallengeBoxView FindChallengeBoxView(ChallengeBoxController box)
        {
            // Challenge boxes outside the current challenge still resolve to a view by asking the
            // boss panel during a boss fight and the encounter panel otherwise.
            ChallengeBoxView view = null;
            if (GameController.IsCurrentChallengeBoss())
            {
                view = BossFightPanel.FindChallengeBoxView(box);
            }
            else
            {
                view = EncounterPanel.FindChallengeBoxView(box);
            }

            return view;
        }

        public Button FindReturnDiceButton()
        {
            Button view = null;
            if (GameController.IsCurrentChallengeBoss())
            {
                view = BossFightPanel.ReturnDiceButton;
            }
            else
            {
                view = EncounterPanel.ReturnDiceButton;
            }

            return view;
        }

        public void ResetScene()
        {
            MenuController.PopToRootViewController();
        }

        /// <summary>
        /// Heals each hero by its current wound count, with the hero as both source and target,
        /// then closes the menu.
        /// </summary>
        public void DebugHealAllDamage()
        {
            foreach (HeroCardController hcc in GameController.HeroCardControllers)
            {
                GameController.HealDamage(hcc, hcc, hcc.Wounds);
            }
            this.MenuPanel.gameObject.SetActive(false);
        }

        public void DebugWin()
        {
            // Ends the game as a boss win with no source card; DebugLose does the same with a hero
            // defeat.
            GameController.GameOver(null, EndingResult.WinBossDefeated);
            this.MenuPanel.gameObject.SetActive(false);
        }

        public void DebugLose()
        {
            GameController.GameOver(null, EndingResult.LoseHeroesDefeated);
            this.MenuPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns the die view from the first active box that holds it, or null when no box does.
        /// </summary>
        public Dice FindDie(Die die)
        {
            Dice dieView = null;
            foreach (DiceBox box in ActiveDiceBoxes.Values)
            {
                dieView = box.FindDie(die);
                if (dieView != null)
                {
                    break;
                }
            }
            return dieView;
        }

        public DiceBox FindDiceBox(HeroCardController cc)
        {
            DiceBox box = null;
            // The controller is matched to a HeroCard by identifier, so the lookup uses the
            // current game's hero card even after Undo has replaced the game.
            HeroCard hero = cc.GameController.Game.HeroCards.FirstOrDefault(h => h.Identifier == cc.Identifier);
            box = FindDiceBox(hero);

            if (box == null)
            {
                Debug.LogWarning("Could not find dice box for HeroCardController: " + cc);
            }

            return box;
        }

        public DiceBox FindDiceBox(HeroCard hero)
        {
            DiceBox box = null;
            // A null hero or a hero without a box logs a warning and returns null.
            if (hero != null && ActiveDiceBoxes.ContainsKey(hero) == true)
            {
                box = ActiveDiceBoxes[hero];
            }
            else
            {
                Debug.LogWarning("Could not find dice box for HeroCard: " + hero);
            }

            return box;
        }

        public DiceBox FindDiceBox(Die die)
        {
            DiceBox box = null;
            foreach (DiceBox b in ActiveDiceBoxes.Values)
            {
                if (b.FindDie(die) != null)
                {
                    box = b;
                    break;
                }
            }
            // When no box holds the die view, a box is guessed: the die's owning hero, else the
            // owner of the heroic feat storage it sits in, else the first active box. The first
            // box exists whenever at least one hero does.
            if (box == null)
            {
                // Some other locations don't work correctly, but we can guess a reasonable DiceBox here.
                if (die.OwnerHeroCard != null)
                {
                    box = FindDiceBox(die.OwnerHeroCard);
                }
                else if (die.OwnerLocation != null && die.OwnerLocation.IsHeroicFeatStorage == true)
                {
                    box = FindDiceBox(die.OwnerLocation.OwnerHeroCard);
                }
                else
                {
                    // Just use the first one
                    box = this.ActiveDiceBoxes.Values.First();
                }
            }

            if (box == null)
            {
                Debug.LogWarning("Could not find dice box for die: " + die);
            }

            return box;
        }

        // This is what the Reset button calls.
        public void ReturnAllDice()
        {
            // Only enabled activations with dice are emptied, non-armor boxes first because false
            // sorts before true. Locked dice stay put. Each removal goes through the same
            // will-proceed, proceed and proceeded steps a view would use, so undo handling and
            // refreshes happen once per die.
            IOrderedEnumerable<ChallengeBoxActivation> boxActivations = this._processingActivations.Where(a => a.IsEnabled && a is ChallengeBoxActivation).Cast<ChallengeBoxActivation>()
                .Where(c => c.ChallengeBoxController.NumberOfDice > 0).OrderBy(c => c.ChallengeBoxController.IsArmor);
            foreach (ChallengeBoxActivation activation in boxActivations.ToList())
            {
                Debug.Log("Removing dice from " + activation.ChallengeBoxController);
                // Copied to a list, because removing a die changes the box's dice while they are
                // being walked.
                foreach (Die die in activation.ChallengeBoxController.Dice.ToList())
                {
                    if (die.IsLockedByEffect == false)
                    {
                        activation.RemoveDie(die);
                        this.WillProceedWithActivation(activation);
                        activation.Proceed();
                        this.ProceededWithActivation(activation);
                    }
                }
            }
        }

        public void ShowXPCards()
        {
            // Opens the grid with the current level's experience cards under a fixed title.
            IEnumerable<CardController> experienceCards = this.GameController.CurrentLevelController.ExperienceLocation.CardControllers;
            this.CardGridPanel.ShowCardGrid(experienceCards, CardViewFactory.CardViewType.FullCardFront, true, "Experience Points");
        }

        public void ShowDiscardPile()
        {
            // Reversed so the grid lists the discard pile in the opposite order from its stored
            // order. The title names the deck as Hybrid, Standard when the first deck type is the
            // base game, and Forest otherwise.
            IEnumerable<CardController> discardCards = this.GameController.Discard.CardControllers.Reverse();
            string deckName;
            if (this.GameController.IsHybridDeck == true)
            {
                deckName = "Hybrid";
            }
            else if (this.GameController.DeckTypes.First() == DeckType.BaseGame)
            {
                deckName = "Standard";
            }
            else
            {
                deckName = "Forest";
            }

            this.CardGridPanel.ShowCardGrid(discardCards, CardViewFactory.CardViewType.FullCardFront, true,
                string.Format("Discard Pile ({0} Deck)", deckName));
            // Once the player has looked at discards that were revealed while undo files existed,
            // undo history is wiped, so undoing cannot hide what has now been seen.
            if (this._hasUnseenCardsInDiscardPile == true)
            {
                this.ClearUndoFiles();
            }
        }
    }
}
