/*
 * Runs the main menu. On Start it starts the music, clears leftover new-game and end-game data,
 * shows the news item, signs in to the social service and sets up the continue and campaign
 * buttons. New game and quick play both go through InterruptNewGameIfNecessary, a coroutine that
 * may first show the tutorial popup and, when a saved game exists, the abandon panel, before
 * running the action. The campaign unlocks once every core dungeon has a recorded win, and that
 * result is then kept in player prefs. Other handlers open news, feedback, achievements and
 * leaderboards, or load a saved game from a URL.
 */
namespace Handelabra.OneDeckDungeon.View
{
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public class MainMenuViewController : ViewController
    {
        public GameObject ContinueButton;

        public GameObject TutorialPopup;

        public TMPro.TextMeshProUGUI NewsHeadingLabel;

        public TMPro.TextMeshProUGUI NewsDescriptionLabel;

        public Button NewsButton;

        public TMPro.TextMeshProUGUI NewsButtonLabel;
		
        public GameObject AbandonContinuePanel;

        public Button CampaignButton;

        public GameObject CampaignLockIcon;

        public GameObject CampaignLockedPanel;

        public TMPro.TextMeshProUGUI CampaignButtonLabel;

        /// <summary>
        /// Given to CardViewFactory in Awake, before any Start method runs.
        /// </summary>
        public CardViewPrefabs CardViewPrefabs;



        /// <summary>
        /// Prefilled in Start with the last URL whose game loaded successfully.
        /// </summary>
        public InputField DebugURLInputField;

        public Text DebugErrorLabel;

        public Dropdown DebugFileDropdown;
		
        void Awake()
        {
            CardViewFactory.CardViewPrefabs = CardViewPrefabs;
        }

        // Use this for initialization
        void Start()
        {
            MusicHelper.EnsureMusicIsPlaying("MainMenu", false, null);
            EffectsHelper.PlayEffect("FireCrackling", true, 1f, 0f, 1f);

            // The continue button's active state records whether a saved game exists, and
            // InterruptNewGameIfNecessary later reads it as that flag.
            ContinueButton.SetActive(GameSerializer.HasContinue());
            DebugURLInputField.text = PlayerPrefsX.GetString("DebugContinueURL");

            // Data containers left over from an earlier game are destroyed, so the next game
            // starts from fresh settings.
            if (EndGameDataContainer.Instance != null)
            {
                Destroy(EndGameDataContainer.Instance);
            }

            if (NewGameDataContainer.Instance != null)
            {
                Destroy(NewGameDataContainer.Instance);
            }

            UpdateNewsArea();

            // The cached news item is shown first; a fetch runs only when NewsHelper says one is
            // due and ParseManager is initialized.
            if (NewsHelper.ShouldUpdate && ParseManager.Initialized)
            {
                StartCoroutine(RefreshNews());
            }

            // The social helper is created only if none exists yet; a successful sign-in just logs
            // the user name.
            SocialHelper.SetInstanceIfNull(new ODDSocialHelper());
            SocialHelper.InitializeStuff();
            SocialHelper.AuthenticateIfNecessary((bool success, string error) =>
            {
                if (success)
                {
                    Debug.Log("Social user is " + Social.localUser.userName);
                }
            });

            if (PlayerPrefsX.HasKey("CampaignAllowed"))
            {
                UpdateCampaignButton();
            }
            else
            {
                UpdateCampaignButton();
            }
        }

        // Update is called once per frame
        void Update()
        {
        }
		
        /// <summary>
        /// A locked campaign shows the lock icon and a label at half opacity.
        /// </summary>
        private void UpdateCampaignButton()
        {
            bool campaignAllowed = IsCampaignAllowed();
            CampaignLockIcon.SetActive(!campaignAllowed);
            CampaignButtonLabel.alpha = campaignAllowed ? 1f : 0.5f;
        }
		
        public void ContinueGame()
        {
            EffectsHelper.PlayEffect("DoorOpenShort", true, 1f, 0f, 1f);
            MenuController.PushViewController("Loading");
        }
		
        /// <summary>
        /// The random game is set up only after any tutorial popup or abandon prompt has been dealt
        /// with.
        /// </summary>
        public void QuickPlayClicked()
        {
			
            StartCoroutine(InterruptNewGameIfNecessary(() =>
            {
                EffectsHelper.PlayEffect("DoorOpenShort", true, 1f, 0f, 1f);
                NewGameDataContainer gameData = NewGameDataContainer.CreateInstance(true, null);
                gameData.ConfigureRandom();
                MenuController.PushViewController("Loading");
            }));
        }

        public void NewGameClicked()
        {
            StartCoroutine(InterruptNewGameIfNecessary(() =>
            {
                EffectsHelper.PlayEffect("DoorOpenShort", true, 1f, 0f, 1f);
                MenuController.PushViewController("NewGame");
            }));
        }

        public void DebugContinueFromURLPressed()
        {
            StartCoroutine(DebugDownloadFile(DebugURLInputField.text, DebugURLInputField.text));
        }

        /// <summary>
        /// Downloads a saved game, replaces the continue file with it and pushes the game view if
        /// it loads. The old continue is replaced even when the downloaded game then fails to load.
        /// The URL is saved to prefs only when the game loads.
        /// </summary>
        private IEnumerator DebugDownloadFile(string url, string name)
        {
            Debug.Log("Downloading " + url);
            DebugErrorLabel.text = "Downloading " + name + "...";
            WWW www = new WWW(url);

            yield return www;

            Debug.Log("Downloaded " + www.bytesDownloaded + " bytes");
			
            // An empty download counts as a failure even when there is no error message.
            if (www.isDone && www.bytesDownloaded > 0 && www.error == null)
            {
                Debug.Log("Saving to continue file");

                GameSerializer.RemoveContinue(false, false);
				
                bool isValid = false;
                string destScene = "GameView";
                
				GameSerializer.WriteBytes("ContinueGame", www.bytes, true, true);
				
                // Load game from continue data
                Handelabra.OneDeckDungeon.Engine.Model.Game game = GameSerializer.LoadContinueGame();
                if (game != null)
                {
                    Debug.Log("Game file is valid.");
                    isValid = true;
                }

                if (isValid)
                {
                    PlayerPrefsX.SetString("DebugContinueURL", DebugURLInputField.text);
                    PlayerPrefsX.Save();
				
                    Debug.Log("Starting game");
                    MenuController.PushViewController(destScene);
                }
                else
                {
                    DebugErrorLabel.text = "Could not load game file. Please report a feedback which will include the error.";
                }
            }
            else
            {
                DebugErrorLabel.text = "Could not download file: " + www.error;
            }
        }

        public void QuitClicked()
        {
            Application.Quit();
        }

        public static bool ShouldShowTutorialPopup()
        {
            return !PlayerPrefsX.GetBool("PreventHintPopup") && !PlayerPrefsX.GetBool("CompletedTutorial");
        }

        /// <summary>
        /// Polls each frame while the tutorial popup is open, and logs a tutorial skip once it
        /// closes by any route. If a saved game exists, it opens the abandon panel and waits for it
        /// to close. The action then runs only if the save was removed, so closing the panel
        /// without abandoning cancels the new game. Without a save, the action runs at once.
        /// </summary>
        public IEnumerator InterruptNewGameIfNecessary(Action originalAction)
        {
            if (ShouldShowTutorialPopup())
            {
                TutorialPopup.SetActive(true);
                EffectsHelper.PlayEffect("TutorialPopup", true, 1f, 0f, 1f);

                while (TutorialPopup.activeSelf)
                {
                    yield return null;
                }

                AnalyticsHelper.LogTutorialSkip();
            }

            if (ContinueButton.activeSelf)
            {
                AbandonContinuePanel.SetActive(true);
				
                while (AbandonContinuePanel.activeSelf)
                {
                    yield return null;
                }
				
                if (originalAction != null && (!GameSerializer.HasContinue()))
                {
                    originalAction();
                }
            }
            else if (originalAction != null)
            {
                originalAction();
            }
        }

        /// <summary>
        /// Closes the popup and stops it from showing again; the waiting coroutine sees the popup
        /// close and carries on.
        /// </summary>
        public void PreventTutorialPopupClicked()
        {
            PlayerPrefsX.SetBool("PreventHintPopup", true);
            PlayerPrefsX.Save();
            TutorialPopup.SetActive(false);
        }

        public void SkipTutorialClicked()
        {
            TutorialPopup.SetActive(false);
        }

        /// <summary>
        /// Turns on hints, keeps the popup from showing again, and goes straight to new game setup.
        /// </summary>
        public void PlayTutorialClicked()
        {
            AnalyticsHelper.LogTutorialStart();

            PlayerPrefsX.SetBool("EnableHints", true);
            PlayerPrefsX.SetBool("ShowNewGameHint", true);
            PlayerPrefsX.SetBool("PreventHintPopup", true);
            MenuController.PushViewController("NewGame");

        }

        public void DebugClearPlayerPrefs()
        {
            PlayerPrefsX.DeleteAll();
            PlayerPrefsX.Save();
        }

        /// <summary>
        /// Without a news item the labels keep their current text. The button is shown only when
        /// the item has both a title and a URL.
        /// </summary>
        private void UpdateNewsArea()
        {
            if (NewsHelper.DisplayNewsItem != null)
            {
                NewsHeadingLabel.text = NewsHelper.DisplayNewsItem.Title;
                NewsDescriptionLabel.text = NewsHelper.DisplayNewsItem.Description;

                if (NewsButton != null)
                {
                    string title = NewsHelper.DisplayNewsItem.ButtonTitle;
                    string url = NewsHelper.DisplayNewsItem.ButtonURL;

                    if (!String.IsNullOrEmpty(title) && !String.IsNullOrEmpty(url))
                    {
                        NewsButton.gameObject.SetActive(true);
                        NewsButtonLabel.text = title;
                    }
                    else
                    {
                        NewsButton.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a news update and polls each frame until LastUpdated has a value, then stores the
        /// time and refreshes the news area. The loop keeps waiting for as long as LastUpdated
        /// stays empty.
        /// </summary>
        private IEnumerator RefreshNews()
        {
            NewsHelper.UpdateNewsItems();

            while (!NewsHelper.LastUpdated.HasValue)
            {
                yield return null;
            }

            NewsHelper.StoreUpdatedTime();

            UpdateNewsArea();
        }

        /// <summary>
        /// NewsHelper fills in template placeholders in the button URL before it is opened.
        /// </summary>
        public void NewsActionPressed()
        {
            string url = NewsHelper.ReplaceURLTemplates(NewsHelper.DisplayNewsItem.ButtonURL);
            Application.OpenURL(url);

        }

        /// <summary>
        /// The offset is passed to NewsHelper.DisplayRelativeItem; nothing happens while no news
        /// item is shown.
        /// </summary>
        public void ShowOtherNews(int offset)
        {
            if (NewsHelper.DisplayNewsItem != null)
            {
                NewsHelper.DisplayRelativeItem(offset);
                UpdateNewsArea();
            }
        }

        /// <summary>
        /// Builds a mailto link whose body is two blank lines, a divider line and system
        /// information. The subject and body are percent-escaped so that spaces and line breaks
        /// survive in the URL.
        /// </summary>
        public void SendFeedbackEmailPressed()
        {
            string toAddress = "support@studio.example";
            string subject = "One Deck Dungeon Feedback";
            string body = Environment.NewLine + Environment.NewLine + "-------------------------" + Environment.NewLine;
            body += BuildInfo.GetSystemInformationText(true);

            Debug.Log("Send feedback to " + toAddress + ": " + subject + ": " + body);

            string escapedSubject = Uri.EscapeDataString(subject);
            string escapedBody = Uri.EscapeDataString(body);
			
            string url = string.Format("mailto:{0}?subject={1}&body={2}", toAddress, escapedSubject, escapedBody);

            Application.OpenURL(url);
        }

        /// <summary>
        /// Opens the contact page in the Steam overlay when Steam is initialized with the overlay
        /// enabled, and otherwise in the default browser.
        /// </summary>
        public void SendFeedbackForumPressed()
        {
            string url = "http://studio.example/contact";
			
            if (SteamManager.Initialized && Steamworks.SteamUtils.IsOverlayEnabled())
            {
                Steamworks.SteamFriends.ActivateGameOverlayToWebPage(url);
            }
            else
            {
                Application.OpenURL(url);
            }
        }
		
        /// <summary>
        /// The abandoned game is recorded before the save is removed, and the save is removed even
        /// if it cannot be loaded. Hiding the panel lets InterruptNewGameIfNecessary continue.
        /// </summary>
        public void AbandonContinuePressed()
        {
            Handelabra.OneDeckDungeon.Engine.Model.Game game = GameSerializer.LoadContinueGame();
            if (game != null)
            {
                ODDSocialHelper.RecordAbandonedGame(game);
            }
            GameSerializer.RemoveContinue(false, false);
            AbandonContinuePanel.SetActive(false);
        }

		
        /// <summary>
        /// Authenticates first if needed; the achievements UI opens only when sign-in succeeds.
        /// </summary>
        public void ShowAchievementsClicked()
        {
            SocialHelper.AuthenticateIfNecessary((bool success, string error) =>
            {
                if (success)
                {
                    Social.ShowAchievementsUI();
                }
            });
        }

        /// <summary>
        /// Authenticates first if needed; the leaderboard UI opens only when sign-in succeeds.
        /// </summary>
        public void ShowLeaderboardsClicked()
        {
            SocialHelper.AuthenticateIfNecessary((bool success, string error) =>
            {
                if (success)
                {
                    Social.ShowLeaderboardUI();
                }
            });
        }

        /// <summary>
        /// When the campaign is locked, this shows the panel that marks which core dungeons have
        /// been won.
        /// </summary>
        public void CampaignClicked()
        {
            if (IsCampaignAllowed())
            {
                MenuController.PushViewController("Campaign");
            }
            else
            {
                CampaignLockedPanel.SetActive(true);
            }
        }

        /// <summary>
        /// Once the CampaignAllowed key exists, every later check returns true without reading
        /// stats. Otherwise each core dungeon needs at least one win, with a missing stat counting
        /// as zero. Example: wins of 2, 1 and 0 keep the campaign locked, and the loop stops at the
        /// zero.
        /// </summary>
        private bool IsCampaignAllowed()
        {
            if (PlayerPrefsX.HasKey("CampaignAllowed"))
            {
                return true;
            }

            bool allowed = true;

            foreach (string id in GameConstants.CoreGameDungeons)
            {
                if (SocialHelper.GetStat("Wins_" + id).GetValueOrDefault(0) == 0)
                {
                    allowed = false;
                    break;
                }
            }

            if (allowed)
            {
                PlayerPrefsX.SetBool("CampaignAllowed", true);
            }

            return allowed;
        }
    }
}
