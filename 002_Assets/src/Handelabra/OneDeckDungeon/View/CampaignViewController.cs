/*
 * Drives the campaign screen. Start either loads a saved campaign into _campaign, sets the button
 * labels and the difficulty and builds the history list, or shows the new-campaign panel. Both
 * paths then fill the dungeon grid. The dungeon set comes from GetCurrentMode. That mode follows
 * the loaded campaign's required dungeons, and the player's toggle matters only while no campaign
 * exists. StartCampaign creates and saves a campaign, then hands off to StartOrContinueGame, which
 * opens either the new-game or the loading view. Ending or abandoning a run saves statistics,
 * deletes the save and reloads the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Handelabra.OneDeckDungeon.View
{
    public class CampaignViewController : MonoBehaviour
    {
        public GridLayoutGroup DungeonGrid;
        public NewGameDungeonItemView DungeonItemPrefab;
        public FullCardPanel FullCardPanel;

        public GameObject NewCampaignPanel;
        public GameObject CampaignStatusPanel;
        public Button StartGameButton;
        public TextMeshProUGUI StartGameButtonLabel;
        public GridLayoutGroup GameHistoryGrid;
        public ScrollRect GameHistoryScrollView;
        public CampaignGameEntry GameEntryPrefab;
        public CampaignChecklistButton ChecklistButton;
        public GameObject ChecklistViewPanel;
        public ChecklistView[] ChecklistViews;
        public TextMeshProUGUI DifficultyLabel;
        public Button AbandonRunButton;
        public GameObject CampaignOverPrefab;
        public Button CampaignToggleButton;
        public TextMeshProUGUI CampaignTitleLabel;
        public TextMeshProUGUI IntroLabel;

        /// <summary>
        /// Holds the loaded or newly created campaign. It stays null until Start finds a save or
        /// StartCampaign runs, and the public handlers check or depend on it.
        /// </summary>
        [NonSerialized]
        private Campaign _campaign;

        /// <summary>
        /// Holds the deck picked with the toggle button. GetCurrentMode ignores it once a campaign
        /// exists.
        /// </summary>
        private DeckType _campaignMode = DeckType.BaseGame;

        // Start is called before the first frame update
        void Start()
        {
            bool hasCampaign = GameSerializer.HasCampaign();

            NewCampaignPanel.SetActive(!hasCampaign);
            CampaignStatusPanel.SetActive(hasCampaign);
            StartGameButton.gameObject.SetActive(hasCampaign);
            // The abandon button starts hidden and is shown only for a campaign that is still
            // running.
            AbandonRunButton.gameObject.SetActive(false);

            if (hasCampaign)
            {
                _campaign = GameSerializer.LoadContinueCampaign();
                // The shared new-game data is created with the loaded campaign, so later views see
                // it.
                NewGameDataContainer.CreateInstance(true, _campaign);

                if (!_campaign.IsCampaignOver)
                {
                    // if we have a current quest, then we're playing that
                    if (_campaign.CurrentGame != null && !_campaign.CurrentGame.IsGameOver)
                    {
                        // An unfinished current game is resumed. With no current game, or a
                        // finished one, the button starts the next game.
                        StartGameButtonLabel.text = "Resume Game";
                    }
                    else
                    {
                        StartGameButtonLabel.text = "Next Game";
                    }

                    // if campaign in progress
                    AbandonRunButton.gameObject.SetActive(true);
                }
                else
                {
                    // For a finished campaign the button starts a new run, and StartOrContinueGame
                    // then deletes the old campaign.
                    StartGameButtonLabel.text = "New Run";
                }

                Debug.LogFormat("Campaign status: {0} games", _campaign.NumberOfGames);
                Debug.Log("Info: " + _campaign.PlayedGamesInfo.Select<PlayedGameInfo, string>(i => i.DungeonIdentifier).ToRecursiveString(", "));
                // If the campaign has no lowest difficulty yet, the difficulty currently held in
                // the shared new-game data is used. ShowLeaderboard uses the same fallback.
                Difficulty difficulty = _campaign.LowestDifficulty ?? NewGameDataContainer.Instance.Difficulty;
                DifficultyLabel.text = GameConstants.DifficultyNames[difficulty];
                StartCoroutine(ShowCampaignGameHistory(difficulty));                

                // The label is plural unless there is exactly one checklist, which is one per
                // hero.
                ChecklistButton.Label.text = _campaign.Checklists.Count() == 1 ? "View Checklist" : "View Checklists";

                UpdateCampaignTitle();
            }
            else
            {
                NewGameDataContainer.CreateInstance(true, null);

                // The mode toggle is enabled only for a new campaign when the Forest of Shadows
                // deck is playable.
                if (DLCHelper.IsDeckPlayable(DeckType.ForestOfShadows))
                {
                    // unlock ability to play both decks
                    CampaignToggleButton.interactable = true;
                    IntroLabel.text += " Toggle between core game and Forest of Shadows dungeons using the button at the top of the screen.";
                }
            }

            // This runs after _campaign is set, so a loaded campaign decides which dungeons are
            // listed.
            PopulateDungeons();
        }

		private void UpdateCampaignTitle()
		{
            DeckType currentMode = GetCurrentMode();
            CampaignTitleLabel.text = currentMode == DeckType.BaseGame ? "Core Game Gauntlet" : "Forest of Shadows Gauntlet";
		}

        /// <summary>
        /// Without a campaign, the toggled mode is returned. With a campaign, the mode is BaseGame
        /// when every required dungeon is a core dungeon, and ForestOfShadows otherwise.
        /// </summary>
        private DeckType GetCurrentMode()
		{
            DeckType currentMode = _campaignMode;

            if (_campaign != null)
            {
                // check if we can actually play FoS
                if (GameConstants.CoreGameDungeons.ContainsAll(_campaign.RequiredDungeonIdentifiers))
                {
                    currentMode = DeckType.BaseGame;
                }
                else
                {
                    currentMode = DeckType.ForestOfShadows;
                }
            }

            return currentMode;
        }

        private void PopulateDungeons()
        {
            // Old items are cleared first, so repeated calls from the toggle do not duplicate the
            // grid.
            DungeonGrid.transform.DestroyAllChildren();

            // which deck
            DeckType deckType = GetCurrentMode();

            // pick the correct set of dungeons
            string[] dungeonNames = deckType == DeckType.BaseGame ? GameConstants.CoreGameDungeons : GameConstants.ForestOfShadowsDungeons;
            
            // create stub controllers for visualization
            List<DungeonCardController> controllers = new List<DungeonCardController>();
            foreach (string name in dungeonNames)
            {
                // A throwaway game with a fixed hero and the core potions is built for each
                // dungeon only to get a DungeonCardController to display. These games are never
                // saved.
                Game game = new Game(name, new string[] { "Paladin" }, GameConstants.CoreGamePotions);
                GameController gameController = new GameController(game);
                controllers.Add(gameController.DungeonCardController);
            }

            foreach (DungeonCardController gc in controllers)
            {
                NewGameDungeonItemView item = Instantiate(DungeonItemPrefab, DungeonGrid.transform);
                item.name = gc.Identifier;
                item.gameObject.SetActive(true);
                item.ShowFullCard.FullCardPanel = FullCardPanel;
                item.ShowFullCard.OverrideShowFrontSide = true;
                // Every item gets the whole controller list as its context cards for the full-card
                // panel.
                item.ShowFullCard.ContextCards = controllers.Cast<CardController>();
                // The campaign may be null here when no run exists yet.
                item.Configure(gc, _campaign);
            }
        }

        /// <summary>
        /// Runs as a coroutine, but all of its work happens before its single yield. Finished games
        /// are listed first, then the unfinished current game, then the run-over panel.
        /// </summary>
        private IEnumerator ShowCampaignGameHistory(Difficulty lowestDifficulty)
        {
            // Clearing first keeps entries from piling up if the history is rebuilt.
            GameHistoryGrid.transform.DestroyAllChildren();
            foreach (PlayedGameInfo info in _campaign.PlayedGamesInfo)
            {
                CampaignGameEntry gameEntry = Instantiate(GameEntryPrefab, GameHistoryGrid.transform);
                gameEntry.gameObject.SetActive(true);
                gameEntry.Configure(info);
            }

            if (_campaign.CurrentGame != null && !_campaign.CurrentGame.IsGameOver)
			{
                CampaignGameEntry gameEntry = Instantiate(GameEntryPrefab, GameHistoryGrid.transform);
                gameEntry.gameObject.SetActive(true);
                gameEntry.ConfigureForCurrentGame(_campaign);
			}

            if (_campaign.IsCampaignOver)
            {
                GameObject campaignOver = Instantiate(CampaignOverPrefab, GameHistoryGrid.transform);
                campaignOver.SetActive(true);
                TextMeshProUGUI campaignOverText = campaignOver.GetComponentInChildren<TextMeshProUGUI>();
                // The score is the number of games played. The messages treat 5 as the best
                // possible score and a lower score as better.
                string message = string.Format("This run is complete with a score of {0}.", _campaign.NumberOfGames);
                if (_campaign.NumberOfGames == 5)
                {
                    // perfect score
                    if (lowestDifficulty < Difficulty.Fearless)
                    {
                        message += " Congratulations, that's the best score possible! Try again on a harder difficulty level.";
                    }
                    else
                    {
                        message += " <b>Legendary!</b> That's the best score possible, on the hardest difficulty level!";
                    }
                }
                else
                {
                    // sub-perfect score
                    if (lowestDifficulty < Difficulty.Fearless)
                    {
                        message += " Congratulations! Try again for a lower score, or play on a higher difficulty!";
                    }
                    else
                    {
                        message += " Congratulations! Try again for a lower score!";
                    }
                }
                campaignOverText.text = message;
            }

            // A vertical normalized position of 0 is the bottom of a ScrollRect, so the latest
            // entries are in view.
            GameHistoryScrollView.verticalNormalizedPosition = 0;
            yield return null;
        }

        /// <summary>
        /// Makes one empty checklist per hero, so two heroes get two checklists. The dungeon list
        /// comes from the current mode, and the campaign is saved before the first game is opened.
        /// </summary>
        public void StartCampaign(int numHeroes)
        {
            List<Checklist> checklists = new List<Checklist>();
            for(int i = 0; i < numHeroes; i++)
            {
                checklists.Add(new Checklist());
            }
            // pick the correct set of dungeons
            DeckType deckType = GetCurrentMode();
            string[] dungeonNames = deckType == DeckType.BaseGame ? GameConstants.CoreGameDungeons : GameConstants.ForestOfShadowsDungeons;
            _campaign = new Campaign(checklists, dungeonNames);
            // Saving here lets the next Start find the campaign through
            // GameSerializer.HasCampaign.
            GameSerializer.SaveForContinue(_campaign);
            StartOrContinueGame();
        }

        public void StartOrContinueGame()
        {
            if (_campaign != null)
            {
                if (_campaign.IsCampaignOver)
                {
                    // A finished campaign is not replayed. It is deleted, and the scene reloads to
                    // a fresh start.
                    DeleteCampaign();
                }
                else
                {
                    NewGameDataContainer.Instance.Campaign = _campaign;
                    // send the campaign difficulty
                    NewGameDataContainer.Instance.SetDifficultyFromCampaign();
                    // either continue the saved game or trigger a new game
                    if (_campaign.CurrentGame == null || _campaign.CurrentGame.IsGameOver)
                    {
                        // With no current game, or a finished one, the new-game setup opens.
                        // Otherwise the saved game is loaded.
                        MenuController.PushViewController("NewGame");
                    }
                    else
                    {
                        MenuController.PushViewController("Loading");
                    }    
                }
            }
            else
            {
                Debug.LogError("StartNextCampaignGame called without valid campaign");
            }
        }

        public void ShowChecklist()
        {
            ChecklistViewPanel.SetActive(true);
            // Checklist views are matched to the campaign's checklists by index. Views without a
            // checklist are hidden.
            for (int i = 0; i < ChecklistViews.Length; i++)
            {
                ChecklistView cv = ChecklistViews[i];
                Checklist checklist = _campaign.Checklists.ElementAtOrDefault(i);
                if (checklist != null)
                {
                    cv.gameObject.SetActive(true);

                    // set non-purchasable
                    ChecklistController cc = new ChecklistController(checklist, null, _campaign, null);
                    // Clear runs before Configure, so reopening the panel does not stack old
                    // content.
                    cv.Clear();
                    cv.Configure(cc);
                }
                else
                {
                    cv.gameObject.SetActive(false);
                }
            }
        }

        public void AbandonClicked()
        {
            DeleteCampaign();
        }

        /// <summary>
        /// Statistics are saved before the save file named "SoloCampaign" is deleted. The
        /// "Campaign" scene is then loaded, so its setup runs again from Start.
        /// </summary>
        private void DeleteCampaign()
        {
            GameSerializer.SaveForFutureStatistics(_campaign);
            string filename = GameSerializer.GetSaveFileFullName("SoloCampaign");
            GameSerializer.DeleteSaveFilename(filename, true);
            SceneManager.LoadScene("Campaign");
        }

        public void ShowLeaderboard()
        {
            if (_campaign != null)
            {
                Difficulty difficulty = _campaign.LowestDifficulty ?? NewGameDataContainer.Instance.Difficulty;
                // The enum name is appended to the leaderboard name, so Fearless gives
                // "Campaign_Fearless". Nothing is shown when there is no campaign.
                string leaderboardName = "Campaign_" + difficulty;
                SocialHelper.ShowLeaderboardUI(leaderboardName, TimeScope.AllTime, GameConstants.SteamAppID);
            }
        }

        /// <summary>
        /// Flips between the two deck types and leaves any other value unchanged, then refreshes
        /// the title and the grid. While a campaign is loaded, GetCurrentMode ignores this choice.
        /// </summary>
        public void ToggleCampaignMode()
		{
            switch (_campaignMode)
            {
                case DeckType.BaseGame:
                    _campaignMode = DeckType.ForestOfShadows;
                    break;
                case DeckType.ForestOfShadows:
                    _campaignMode = DeckType.BaseGame;
                    break;
            }
            UpdateCampaignTitle();
            PopulateDungeons();
		}
	}
}
