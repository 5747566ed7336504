/*
 * Runs front-end code without a scene: save files, preferences, the text and help helpers, the
 * tutorial, menu navigation, social stats, the potion toggle, content purchase and the feedback
 * panel. Unity components are made with new GameObjects, and their scene-assigned fields are
 * filled by hand, by the View helper, or by SendFeedback. Engine games come from Game and
 * GameController, and the example Program plays whole games for the statistics and content tests.
 * It shares the "Definitions" collection with DefinitionTests, so the two never fill the
 * definition cache in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Handelabra;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.View;
using TMPro;
using Trello;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace OneDeckDungeon.Tests
{
    // The front end's own rules that run without a scene.
    [Collection("Definitions")]
    public class FrontEndTests
    {
        [Fact]
        public void GameSerializerSavesAndLoadsAGame()
        {
            // The save folder may not exist in a fresh test run, and the save calls need it.
            Directory.CreateDirectory(GameSerializer.GetSaveFolder());
            var game = new Game("DragonsCave", new[] { "Archer" }, Constants.CanonicalInitialPotionIdentifiers, 1);

            // A full save, check, load and delete cycle: the loaded game keeps its dungeon, its
            // hero order and a random generator, and deleting the file removes the continue slot.
            Assert.True(GameSerializer.SaveForContinue(game));
            Assert.True(GameSerializer.HasContinue());
            var loaded = GameSerializer.LoadContinueGame();
            Assert.Equal(game.DungeonCard.Identifier, loaded.DungeonCard.Identifier);
            Assert.Equal(game.HeroCards.Select(h => h.Identifier), loaded.HeroCards.Select(h => h.Identifier));
            Assert.NotNull(loaded.RNG);
            GameSerializer.DeleteSaveFilename(GameSerializer.GetContinueGameFileName());
            Assert.False(GameSerializer.HasContinue());
        }

        [Fact]
        public void GameSerializerSavesAndLoadsACampaignAndAChecklist()
        {
            Directory.CreateDirectory(GameSerializer.GetSaveFolder());
            var checklist = new Checklist();
            // One checklist makes a one-hero campaign, and a campaign saved between games loads
            // with no current game.
            var campaign = new Campaign(new[] { checklist }, GameConstants.CoreGameDungeons);

            Assert.True(GameSerializer.SaveForContinue(campaign));
            Assert.True(GameSerializer.HasCampaign());
            var loaded = GameSerializer.LoadContinueCampaign();
            Assert.Equal(GameConstants.CoreGameDungeons, loaded.RequiredDungeonIdentifiers);
            Assert.Equal(1, loaded.NumberOfHeroes);
            Assert.Null(loaded.CurrentGame);

            // A checklist is saved per hero identifier and must load back with the same focuses in
            // the same order.
            Assert.True(GameSerializer.SaveChecklist(checklist, "Archer", true));
            Assert.Equal(checklist.Focuses.Select(f => f.Identifier), GameSerializer.LoadChecklist("Archer").Focuses.Select(f => f.Identifier));
            GameSerializer.DeleteSaveFilename(GameSerializer.GetContinueCampaignFileName());
            Assert.False(GameSerializer.HasCampaign());
        }

        [Fact]
        public void PlayerPrefsXKeepsTypedAndProtectedValues()
        {
            PlayerPrefsX.SetBool("test-bool", true);
            PlayerPrefsX.SetFloat("test-float", 0.25f);
            // A protected int must read back as 42 while its stored string is not the plain "42".
            PlayerPrefsX.SetProtectedInt("test-protected", 42);

            Assert.True(PlayerPrefsX.GetBool("test-bool"));
            Assert.Equal(0.25f, PlayerPrefsX.GetFloat("test-float"));
            Assert.Equal(42, PlayerPrefsX.GetProtectedInt("test-protected", 0));
            Assert.NotEqual("42", PlayerPrefsX.GetString("test-protected"));
            // A key that was never set returns the default passed in, here 5.
            Assert.Equal(5, PlayerPrefsX.GetInt("test-missing", 5));
        }

        [Fact]
        public void MyObfuscatorRoundTripsAndHidesText()
        {
            IObfuscator obfuscator = new MyObfuscator();
            // The text must come out changed and go back to the original under the same key.
            var hidden = obfuscator.Obfuscate("PhoenixsDen,Witch", "PayoutCache");

            Assert.NotEqual("PhoenixsDen,Witch", hidden);
            Assert.Equal("PhoenixsDen,Witch", obfuscator.Unobfuscate(hidden, "PayoutCache"));
            Assert.Equal("", obfuscator.Obfuscate("", "k"));
        }

        [Fact]
        public void TextHelperReplacesTemplates()
        {
            // Each template becomes TextMeshPro markup: {Heroic} a sprite tinted with the given
            // color, {BR} a newline and [b]…[/b] the "N" style. Without a color, a sprite is
            // tinted #FFFFFF.
            var text = TextHelper.ReplaceTemplates("Roll {Heroic}{BR}[b]now[/b]", "FFAE00");

            Assert.Equal("Roll <sprite name=\"Heroic\" color=#FFAE00>" + Environment.NewLine + "<style=\"N\">now</style>", text);
            Assert.Contains("color=#FFFFFF", TextHelper.ReplaceTemplates("{Skull}"));
        }

        [Fact]
        public void HelpDataModelReadsSectionsAndWraps()
        {
            var help = new HelpDataModel(@"{""sections"":[
                {""id"":""Basics"",""title"":""Basics"",""pages"":[{""id"":""B1"",""title"":""One"",""atlas"":0},{""id"":""B2"",""title"":""Two"",""atlas"":1,""standaloneOnly"":true}]},
                {""id"":""Dice"",""title"":""Dice"",""pages"":[{""id"":""D1"",""title"":""Rolling"",""atlas"":2}]}]}");

            // Page B2 is marked standaloneOnly and is dropped, so Basics holds a single page. The
            // next page after B1 is therefore the first page of Dice, the section after Dice wraps
            // back to Basics, and the page before D1 is B1.
            var basics = help.Sections.First();
            Assert.Single(basics.Pages);
            var dice = help.FindNextPage(basics.Pages.First());
            Assert.Equal("D1", dice.Identifier);
            Assert.Equal(2, dice.AtlasIndex);
            Assert.Same(basics, help.FindNextSection(dice.Section));
            Assert.Equal("B1", help.FindPreviousPage(dice).Identifier);
        }

        [Fact]
        public void TutorialDataModelTracksGoalsAndPopups()
        {
            var tutorial = new TutorialDataModel(@"{
                ""goals"":[{""identifier"":""Explore"",""title"":""Explore"",""description"":""Add doors""},{""identifier"":""OpenDoor"",""title"":""Open"",""description"":""Open a door""},{""identifier"":""Descend"",""title"":""Down"",""description"":""Go down""}],
                ""initialGoals"":[""Explore""],
                ""popups"":[{""text"":""Explore!"",""state"":""Explore""},{""text"":""Open!"",""action"":""OpenDoor"",""goal"":""OpenDoor""}]}");

            // Saving and loading the initial state must leave Explore as the only active goal,
            // with its popup found by state and the OpenDoor popup found by action.
            tutorial.LoadSaveState(tutorial.GetSaveState());
            Assert.Equal(TutorialDataModel.Goal.Explore, tutorial.ActiveGoals.Single().Identifier);
            Assert.Equal("Explore!", tutorial.GetPopup(StateType.Explore).Text);
            Assert.Equal("Open!", tutorial.GetPopup(action: "OpenDoor").Text);

            // A saved state that lists Explore as done suppresses Explore's popup and activates
            // the next goal, OpenDoor; saving again gives back the same string.
            tutorial.LoadSaveState("0,Explore");
            Assert.Null(tutorial.GetPopup(StateType.Explore));
            Assert.Equal(TutorialDataModel.Goal.OpenDoor, tutorial.ActiveGoals.Single().Identifier);
            Assert.Equal("0,Explore", tutorial.GetSaveState());

            // Replacing the active goal swaps OpenDoor for Descend in place.
            tutorial.ReplaceActiveGoal(tutorial.Goals[TutorialDataModel.Goal.OpenDoor], tutorial.Goals[TutorialDataModel.Goal.Descend]);
            Assert.Equal(TutorialDataModel.Goal.Descend, tutorial.ActiveGoals.Single().Identifier);
        }

        [Fact]
        public void GoingBackReturnsToTheRootScreenAndStopsThere()
        {
            // The controller's navigation is static, so the component only has to exist; the
            // screen on top before any push is the root.
            var menu = new GameObject("MenuController").AddComponent<MenuController>();
            string root = MenuController.TopViewController;
            MenuController.PushViewController("Options");
            Assert.Equal("Options", MenuController.TopViewController);

            // The second GoBack is at the root already and must stay there, and the active scene
            // keeps the root's name.
            MenuController.GoBack();
            MenuController.GoBack();
            Assert.Equal(root, MenuController.TopViewController);
            Assert.Equal(root, SceneManager.GetActiveScene().name);
            UnityEngine.Object.Destroy(menu.gameObject);
        }

        [Fact]
        public void EncountersSurvivedCountsOnlyTheRoomsWon()
        {
            var gameController = new GameController(new Game("DragonsCave", new[] { "Warrior" }, new[] { "Healing" }, 1));
            var roomsWon = new List<EncounterCardController>();
            // The test logs a room as won on every item gain, skill gain or loot-as-experience
            // gain, and forwards state changes to the social helper the way the front end does.
            gameController.OnDidPerformActionInvoker += action =>
            {
                if (action is ChangeStateAction changeState)
                {
                    ODDSocialHelper.CheckChangeStateAction(changeState);
                }
                if (action is GainItemAction || action is GainSkillAction
                    || (action as GainExperiencePointsAction)?.GainExperiencePointsReason == GainExperiencePointsReason.ClaimingLootAsExperience)
                {
                    roomsWon.Add(gameController.CurrentEncounterCardController);
                }
            };
            int before = ODDSocialHelper.GetStat(ODDSocialHelper.Stat_EncountersSurvived).Value;

            // The example Program plays until the heroes are defeated. The survived-encounters
            // stat must rise by exactly the number of rooms logged, each of those rooms counts as
            // defeated, and the encounter the heroes lost in does not.
            Assert.Equal(EndingResult.LoseHeroesDefeated, OneDeckDungeon.Example.Program.Play(gameController, text => { }));
            Assert.NotEmpty(roomsWon);
            Assert.Equal(roomsWon.Count, ODDSocialHelper.GetStat(ODDSocialHelper.Stat_EncountersSurvived).Value - before);
            Assert.All(roomsWon, room => Assert.True(ODDSocialHelper.HasEncounterBeenDefeated(room)));
            Assert.False(ODDSocialHelper.HasEncounterBeenDefeated(gameController.CurrentEncounterCardController));
        }

        [Fact]
        public void TogglePotionButtonStepsThroughThePotionChoices()
        {
            // For DragonsCave's default potions, four clicks step through Cure & Aid, Cure &
            // Fortune and Cure & Rewind to Healing. With the Forest of Shadows deck, two more
            // clicks end on Cure & Antidote.
            var newgame = NewGameDataContainer.CreateInstance();
            newgame.SetDefaultPotions("DragonsCave");
            var toggle = new GameObject("TogglePotionButton").AddComponent<TogglePotionButton>();
            toggle.Label = toggle.gameObject.AddComponent<TextMeshProUGUI>();
            toggle.Button = toggle.gameObject.AddComponent<Button>();
            // Start is sent by hand because no scene runs the component's lifecycle.
            toggle.gameObject.SendMessage("Start");

            var chosen = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                toggle.Button.onClick.Invoke();
                chosen.Add(newgame.Potions.ToRecursiveString(" & "));
            }
            Assert.Equal(new[] { "Cure & Aid", "Cure & Fortune", "Cure & Rewind", "Healing" }, chosen);
            Assert.EndsWith("Healing", toggle.Label.text);

            newgame.SetDeckTypes(DeckType.ForestOfShadows);
            toggle.Button.onClick.Invoke();
            toggle.Button.onClick.Invoke();
            Assert.EndsWith("Cure & Antidote", toggle.Label.text);
        }

        [Fact]
        public void TutorialGoalIsAccomplishedByItsActionAndReplacedByTheNext()
        {
            var manager = new GameObject("Tutorial").AddComponent<TutorialManager>();
            // Two goals with no popups, so only the goal panel changes.
            manager.TutorialData = new TextAsset(@"{""goals"":[{""identifier"":""Explore"",""title"":""Explore"",""description"":""Add doors""},{""identifier"":""OpenDoor"",""title"":""Open"",""description"":""Open a door""}],
                ""initialGoals"":[""Explore""],""popups"":[]}");
            var panel = manager.TutorialPanel = new GameObject("TutorialPanel").AddComponent<TutorialPanel>();
            panel.TutorialManager = manager;
            panel.GoalBoxes = new[] { new GameObject("Goal").AddComponent<TutorialGoalBox>() };
            panel.GoalBoxes[0].TitleLabel = panel.GoalBoxes[0].gameObject.AddComponent<TMPro.TextMeshProUGUI>();
            panel.AccomplishedGoalPanel = new GameObject("Accomplished");
            panel.AccomplishedGoalPanel.SetActive(false);
            panel.AccomplishedGoalTitleLabel = panel.AccomplishedGoalPanel.AddComponent<TMPro.TextMeshProUGUI>();
            panel.AccomplishedGoalDescriptionLabel = new GameObject().AddComponent<TMPro.TextMeshProUGUI>();
            panel.PopupPanel = new GameObject("Popup");
            panel.PopupPanel.SetActive(false);
            // Clearing the saved hint state makes the manager start from the initial goal,
            // Explore.
            PlayerPrefsX.DeleteKey("HintState");
            manager.EnableHints(true);
            Assert.Equal("Explore", panel.GoalBoxes[0].TitleLabel.text);

            var gc = new GameController(new Game("DragonsCave", new[] { "Warrior" }, new[] { "Healing" }, 1));
            gc.OnDidPerformActionInvoker += manager.HandleDidPerformGameAction;
            gc.StartGame(false, true);
            // The game advances until exploring is possible; proceeding with it accomplishes
            // Explore and makes OpenDoor the goal.
            while (!gc.IsActivated<ExploreActivation>())
            {
                gc.EnterNextState();
            }
            gc.FindActivations<ExploreActivation>().Single().Proceed();
            gc.EnterNextState();

            Assert.Equal("Open", panel.GoalBoxes[0].TitleLabel.text);
            // The accomplished panel is filled on Update, and the hint state records Explore as
            // done while the tutorial is not yet marked complete.
            panel.SendMessage("Update");
            Assert.Equal("Explore", panel.AccomplishedGoalTitleLabel.text);
            Assert.Equal("Explore", PlayerPrefsX.GetString("HintState"));
            Assert.False(PlayerPrefsX.GetBool(GameConstants.CompletedTutorialKey));

            while (!gc.IsActivated<SelectCardActivation>())
            {
                gc.EnterNextState();
            }
            // Choosing a door accomplishes the last goal, which hides the goal box and marks the
            // tutorial complete.
            var door = gc.FindActivations<SelectCardActivation>().Single();
            door.GiveInfo(door.CardChoices.First());
            door.Proceed();
            gc.EnterNextState();
            Assert.False(panel.GoalBoxes[0].gameObject.activeSelf);
            Assert.True(PlayerPrefsX.GetBool(GameConstants.CompletedTutorialKey));
        }

        [Fact]
        public void ContentNobodyBoughtIsOfferedOnlyForPurchaseWhichFails()
        {
            // The example Program refuses a dungeon outside the core game and returns 1.
            Assert.Equal(1, OneDeckDungeon.Example.Program.Main(new[] { "TheMudlands", "Warrior" }));

            var newGame = NewGameDataContainer.CreateInstance();
            // A random setup picks only core dungeons and heroes.
            newGame.ConfigureRandom();
            Assert.Contains(newGame.Dungeon, GameConstants.CoreGameDungeons);
            Assert.All(newGame.Heroes, h => Assert.Contains(h, GameConstants.CoreGameHeroes));

            new GameObject("DLCManager").AddComponent<DLCManager>();
            // For the Witch hero, the purchase panel shows the hero's description. Buying fails,
            // reports success as false with a "Purchase failed" status, and leaves the hero
            // unplayable.
            var witch = new GameController(new Game("DragonsCave", new[] { "Witch" }, GameConstants.CoreGamePotions)).OnePlayerHero;
            var purchase = View<PurchasePanel>();
            purchase.BackgroundAtlas = new UnityEngine.U2D.SpriteAtlas();
            bool? purchased = null;
            purchase.Configure(witch, success => purchased = success, null);
            Assert.Equal("The Witch hero.", purchase.BodyLabel.text);
            purchase.BuyClicked();
            Assert.False(purchased);
            Assert.StartsWith("Purchase failed", purchase.StatusLabel.text);
            Assert.False(DLCHelper.IsHeroPlayable("Witch"));
        }

        // A view as its scene gives it: each public GameObject and component field holds a new part.
        static T View<T>() where T : Component
        {
            var view = new GameObject(typeof(T).Name).AddComponent<T>();
            foreach (var field in typeof(T).GetFields().Where(f => f.GetValue(view) == null))
            {
                if (field.FieldType == typeof(GameObject))
                {
                    field.SetValue(view, new GameObject(field.Name));
                }
                else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
                {
                    field.SetValue(view, new GameObject(field.Name).AddComponent(field.FieldType));
                }
            }
            return view;
        }

        [Fact]
        public void FeedbackPanelSendsACardToTrello()
        {
            // The panel is pointed at this server's API address, and a log file is written
            // beforehand so the sent card carries it.
            using var trello = new TrelloReplacement("tester");
            FeedbackSender.TrelloAPIURL = trello.APIAddress;
            Directory.CreateDirectory(GameSerializer.GetSaveFolder());
            File.WriteAllText(GameSerializer.GetLogFilePath(), "Log line");
            var panel = SendFeedback();

            var card = trello.Cards.Single();
            // The card takes the subject, body and Bug label from the form, the member found for
            // the typed name, and "log.txt" holding the 8 bytes of "Log line".
            Assert.Equal(("Dice", "They roll.", "Bug"), (card.name, card.desc, card.labels.Single().name));
            Assert.Equal(trello.Members.Single().id, card.idMembers.Single());
            Assert.Equal(("log.txt", 8), (card.attachments.Single().name, card.attachments.Single().bytes));
            Assert.Equal("Feedback sent.", panel.StatusLabel.text);
            Assert.True(panel.ViewCardButton.interactable && panel.CloseButton.interactable);
            // Console output is captured around ViewCard because opening the card URL shows up
            // there as "OpenURL" and the card's URL.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            panel.ViewCard();
            Console.SetOut(console);
            Assert.Contains("OpenURL " + card.url, output.ToString());
        }

        [Fact]
        public void FeedbackPanelShowsTheErrorWhenTrelloIsNotThere()
        {
            // An address where no Trello service is expected, so sending fails. The panel shows
            // the error in red and enables Send and Close again, but not View Card.
            FeedbackSender.TrelloAPIURL = "http://127.0.0.1:1/1/";
            var panel = SendFeedback();

            Assert.StartsWith("Could not send feedback: ", panel.StatusLabel.text);
            Assert.Equal(Color.red, panel.StatusLabel.color);
            Assert.True(panel.SendButton.interactable && panel.CloseButton.interactable);
            Assert.False(panel.ViewCardButton.interactable);
        }

        static FeedbackPanel SendFeedback()
        {
            // The object stays inactive while the fields are assigned. Unity runs Awake and
            // OnEnable on AddComponent only for an active object, so they wait until
            // SetActive(true), when every part is set.
            var go = new GameObject("FeedbackPanel");
            go.SetActive(false);
            var panel = go.AddComponent<FeedbackPanel>();
            T Part<T>() where T : Component => new GameObject().AddComponent<T>();
            (panel.SubjectInputField, panel.BodyInputField, panel.TrelloNameInputField) = (Part<InputField>(), Part<InputField>(), Part<InputField>());
            (panel.StatusLabel, panel.SendButtonLabel, panel.BugCheckbox) = (Part<Text>(), Part<Text>(), Part<Toggle>());
            (panel.SendButton, panel.ViewCardButton, panel.CloseButton) = (Part<Button>(), Part<Button>(), Part<Button>());
            go.SetActive(true);
            (panel.SubjectInputField.text, panel.BodyInputField.text, panel.TrelloNameInputField.text) = ("Dice", "They roll.", "tester");
            // The Bug checkbox is on, so the card is labelled "Bug".
            panel.BugCheckbox.isOn = true;
            panel.Send();
            return panel;
        }
    }
}
