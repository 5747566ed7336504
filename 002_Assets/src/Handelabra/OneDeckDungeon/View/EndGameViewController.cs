/*
 * Builds the end-of-game screen. On start it reads the game-over data from the shared end-game
 * container, or builds a debug game when none exists, then picks the enemy image and name, writes
 * win or loss text with gauntlet progress, and sets up hero views with progression checklists.
 * Social results and checklists are recorded once per container through its flags. The Show
 * methods open the full-card panel for cards from the container's game. Quit, new game and try
 * again all pass through a confirmation step when any hero has unspent check-marks, holding the
 * chosen action until the player confirms.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace Handelabra.OneDeckDungeon.View {
	public class EndGameViewController : ViewController
	{
		public TextMeshProUGUI HeadingLabel;
		public TextMeshProUGUI DescriptionLabel;
		public EndGameHeroView[] HeroViews1P;
		public EndGameHeroView[] HeroViews2P;
		public Image EnemyImage;
		public Image EnemyCampaignDefeatedImage;
		public SpriteAtlas EncounterSpriteAtlas;
		public SpriteAtlas BossSpriteAtlas;
		public TextMeshProUGUI EnemyLabel;
		public TextMeshProUGUI DungeonLabel;
		public GameObject FloorBox;
		public TextMeshProUGUI FloorLabel;
		public TextMeshProUGUI LevelLabel;
		public FullCardPanel FullCardPanel;
		public GameObject[] WinObjects;
		public GameObject[] LoseObjects;
		public NativeShare ScreenshotPanel;
		public GameObject ButtonPanel;
		public TextMeshProUGUI DifficultyLabel;
		public GameObject QuitConfirmPanel;
		public TextMeshProUGUI QuitConfirmLabel;
		public Button TryAgainButton;
		public Button NewGameButton;
		public TextMeshProUGUI MenuButtonLabel;
		public TextMeshProUGUI NewGameLabel;
		public GameObject[] OnePlayerObjects;
		public GameObject[] TwoPlayerObjects;
		public TextMeshProUGUI LevelLabel2P;
		public CanvasGroup ShareResultPanel;
		public TextMeshProUGUI ShareResultLabel;
		public StatisticsPanel StatisticsPanel;

		public float MusicDelay;

		/// <summary>
		/// Filled during Start and read by the quit check to warn about unspent check-marks.
		/// </summary>
		[System.NonSerialized] private List<ChecklistController> _checklists = new List<ChecklistController>();
		/// <summary>
		/// Text posted with the screenshot; Start sets it only for the two ending results it
		/// handles.
		/// </summary>
		private string _sharingText;

		/// <summary>
		/// Action held while the forfeit confirmation is showing; QuitConfirmClicked runs it and
		/// clears it.
		/// </summary>
		private System.Action _originalQuitAction;
		
		private void Start()
		{
			// Unloads unreferenced assets and forces a garbage collection as the screen opens.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			var container = EndGameDataContainer.Instance;

			EndingResult endingResult;
			string identifier = null;
			string enemyName = null;
			SpriteAtlas spriteAtlas;
			Campaign campaign = null;
			GameController gameController;

			if (container != null)
			{
				gameController = container.GameOverAction.GameController;
				campaign = container.Campaign;
				endingResult = container.GameOverAction.EndingResult;

				// The boss atlas is used when the current challenge is the boss or the boss was
				// beaten; otherwise the current encounter's card is shown.
				if (gameController.IsCurrentChallengeBoss()
					|| endingResult == EndingResult.WinBossDefeated)
				{
					spriteAtlas = BossSpriteAtlas;
					identifier = gameController.DungeonCardController.BossController.Identifier;
					enemyName = gameController.DungeonCardController.BossController.Title;
				}
				else
				{
					spriteAtlas = EncounterSpriteAtlas;

					var currentEncounter = gameController.CurrentEncounterCardController;
					
					if (currentEncounter != null)
					{
						identifier = currentEncounter.ChallengeController.Identifier;
						enemyName = currentEncounter.ChallengeController.Title;
					}
					else
					{
						// Without a current encounter, the image is the poison card in the
						// resist-poison state, and otherwise a stairs card, which has its own
						// identifier in forest-of-shadows mode.
						if (gameController.IsCurrentState(StateType.ResistPoison))
						{
							identifier = "LoseToPoison";
							enemyName = "Poison";
						}
						else
						{
							identifier = gameController.IsForestOfShadowsMode 
								? "StairsDownForest" 
								: "StairsDown";
							enemyName = "Stairs";
						}
					}
				}

				if (SocialHelper.Instance == null)
				{
					// need to instantiate the social helper here too
					SocialHelper.SetInstanceIfNull(new ODDSocialHelper());
					SocialHelper.InitializeStuff();
				}

				// This flag limits the end-game social record to one per container, even if Start
				// runs again.
				if (!container.SocialRecorded)
				{
					ODDSocialHelper.RecordEndGame(gameController, campaign); 
					container.SocialRecorded = true;
				}
			}
			else
			{
				// Without a container, a Novice debug game is built from the debug helper's
				// dungeon, heroes, deck types and starting floor, and is shown as a defeat by a
				// fixed encounter.
				Debug.LogWarning("End game data container is null!");

				endingResult = EndingResult.LoseHeroesDefeated;
				var heroes = DebugHelper.Instance.Heroes;
				
				spriteAtlas = EncounterSpriteAtlas;
				identifier = "GloopingOoze";
				enemyName = "Glooping Ooze";
				var difficulty = Difficulty.Novice;

				var game = new Game(DebugHelper.Instance.Dungeon, heroes, GameConstants.CoreGamePotions, difficulty: difficulty, deckTypes: DebugHelper.Instance.DeckTypes);
				game.SetCurrentLevelNumber(DebugHelper.Instance.InitialFloor);
				gameController = new GameController(game);
			}

			// In a campaign, the menu and new-game buttons lead back to the gauntlet and continue
			// the run.
			if (campaign != null) {
				MenuButtonLabel.text = "Gauntlet Menu";
				NewGameLabel.text = "Continue Run";
			}

			string description = null;
			bool tryAgainVisible = false;
			string heading = null;
			bool displayNewAdventureButton = true;
			
			switch (endingResult)
			{
				case EndingResult.LoseHeroesDefeated:
					heading = "Defeat...";
					description = "You were unable to seal the dungeon, and it remains a source of danger for one and all.";
					_sharingText = string.Format("I was defeated by {0} at {1} in One Deck Dungeon... #onedeckdungeon", enemyName, gameController.DungeonCardController.Title);
					tryAgainVisible = false;

					// The gauntlet text depends on whether this dungeon was already conquered. If
					// it was, the remaining count excludes it. If not, it counts among the
					// remaining, so 3 remaining reads "It and 2 more dungeons".
					if (campaign != null)
					{
						var dungeonsRemaining = campaign.NumberOfDungeonsRemaining;
						if (campaign.ConqueredDungeonIdentifiers.Contains(gameController.Game.DungeonCard.Identifier))
						{
							if (dungeonsRemaining == 1)
							{
								description += " Just one more dungeon in the gauntlet remains to be sealed...";
							}
							else
							{
								description += string.Format(" {0} more dungeons remain in the gauntlet...", dungeonsRemaining);
							}
						}
						else
						{
							if (dungeonsRemaining == 1)
							{
								description += " It's the last remaining dungeon in the gauntlet...";
							}
							else if (dungeonsRemaining == 2)
							{
								description += " It and one other dungeon remain in the gauntlet...";
							}
							else
							{
								description += string.Format(" It and {0} more dungeons remain in the gauntlet...", dungeonsRemaining - 1);
							}
						}
					}
					break;
				case EndingResult.WinBossDefeated:
					heading = "Victory!";
					description = "After defeating the boss, you seal the dungeon forever. The world is now safer, thanks to you!";
					_sharingText = string.Format("I vanquished the {0} in One Deck Dungeon! #onedeckdungeon", enemyName);
					tryAgainVisible = true;

					if (campaign != null)
					{
						// 0 remaining means the gauntlet is finished, which hides the
						// new-adventure button; 2 remaining reads "2 more dungeons remain".
						var dungeonsRemaining = campaign.NumberOfDungeonsRemaining;
						if (dungeonsRemaining == 0)
						{
							description += " The gauntlet is complete, congratulations!";
							displayNewAdventureButton = false;
						}
						else if (dungeonsRemaining == 1)
						{
							description += " Just one more dungeon in the gauntlet remains to be sealed...";
						}
						else
						{
							description += string.Format(" {0} more dungeons remain in the gauntlet...", dungeonsRemaining);
						}

						EnemyCampaignDefeatedImage.gameObject.SetActive(true);
					}
					
					break;
			}
			
			HeadingLabel.text = heading;
			DescriptionLabel.text = description;
			// tryAgainVisible is true only on a win, so this button appears after a defeat, while
			// the win objects appear after a victory.
			TryAgainButton.gameObject.SetActive(!tryAgainVisible);
			NewGameButton.gameObject.SetActive(displayNewAdventureButton);

			foreach (var go in WinObjects)
			{
				go.SetActive(tryAgainVisible);
			}

			foreach (var go in LoseObjects)
			{
				go.SetActive(!tryAgainVisible);
			}

			foreach (var go in OnePlayerObjects)
			{
				go.SetActive(gameController.NumberOfHeroes == 1);
			}

			foreach (var go in TwoPlayerObjects)
			{
				go.SetActive(gameController.NumberOfHeroes > 1);
			}

			TextMeshProUGUI levelLabel;
			EndGameHeroView[] heroViews;

			// One hero uses the single-player label and views, and any larger count uses the
			// two-player set, so heroViews must hold at least NumberOfHeroes entries.
			if (gameController.NumberOfHeroes == 1)
			{
				levelLabel = LevelLabel;
				heroViews = HeroViews1P;
			}
			else
			{
				levelLabel = LevelLabel2P;
				heroViews = HeroViews2P;
			}

			for (int index = 0; index < gameController.NumberOfHeroes; index++)
			{
				var heroController = gameController.HeroCardControllers.ElementAt(index);
				heroViews[index].Configure(heroController, true);

				// Checklists are built only on the first pass for a container, or on every pass in
				// the debug path. A campaign takes them from this game's assignments; otherwise
				// the saved base checklist is loaded when hero progression is enabled, which is
				// the default. On later passes _checklists stays empty, so quitting is not
				// interrupted.
				if (container == null || !container.ChecklistsRecorded)
				{
					Checklist checklist = null;
					if (campaign != null)
					{
						if (campaign.CurrentGameChecklistAssignments.ContainsKey(heroController.Identifier))
						{
							checklist = campaign.CurrentGameChecklistAssignments[heroController.Identifier];
						}
					}
					else if (PlayerPrefsX.GetBool("EnableHeroProgression", true))
					{
						checklist = GameSerializer.LoadOrCreateChecklist(heroController.Identifier, "BaseGameChecklist");
					}

					ChecklistController checklistController = null;
					if (checklist != null)
					{
						// Binds the checklist to this game and campaign, and keeps it for the quit
						// check.
						checklistController = new ChecklistController(checklist, gameController.Game, campaign, heroController.Identifier);
						_checklists.Add(checklistController);
					}

					heroViews[index].ConfigureWithChecklist(checklistController);
				}
			}

			// The flag is set after the loop, so every hero's checklist is created before later
			// passes are blocked.
			if (container != null)
			{
				container.ChecklistsRecorded = true;
			}

			levelLabel.text = string.Format("XP Level {0}", gameController.CurrentLevelNumber);
			EnemyLabel.text = enemyName;
			// The identifier chosen above serves as the sprite name in the boss or encounter
			// atlas.
			EnemyImage.sprite = spriteAtlas.GetSprite(identifier);
			DungeonLabel.text = gameController.DungeonCardController.Title;

			if (gameController.IsCurrentChallengeBoss())
			{
				FloorLabel.text = "Boss";
			}
			else
			{
				FloorLabel.text = string.Format("Floor {0}", gameController.DungeonCardController.CurrentFloorNumber);
			}

			DifficultyLabel.text = GameConstants.DifficultyNames[gameController.Game.Difficulty];

			// The music item is named after the ending result, e.g. "EndGame-WinBossDefeated". The
			// main-menu track starts after the first sub-item clip's length plus MusicDelay.
			string musicName = "EndGame-" + endingResult;
			MusicHelper.EnsureMusicIsPlaying(musicName);
			var item = AudioController.GetAudioItem(musicName);
			if (item != null && item.subItems.Length > 0)
			{
				StartCoroutine(SwitchToMenuMusic(item.subItems[0].Clip.length + MusicDelay));
			}

			StatisticsPanel.Configure(gameController, true, true, 0);
		}

		private void Update()
		{
		}

		private IEnumerator SwitchToMenuMusic(float delay)
		{
			yield return new WaitForSeconds(delay);
			
			MusicHelper.EnsureMusicIsPlaying("MainMenu");
		}

	  
	/// <summary>
	/// Each Show method does nothing without a container, since its card comes from the container's
	/// game controller.
	/// </summary>
	public void ShowLevel()
	{
		if (EndGameDataContainer.Instance != null)
		{
			var level = EndGameDataContainer.Instance.GameOverAction.GameController.CurrentLevelController;
			FullCardPanel.gameObject.SetActive(true);
			FullCardPanel.ShowCard(level, true);
		}
	}

	public void ShowEnemy()
	{
		if (EndGameDataContainer.Instance != null)
		{
			CardController enemy = null;
			bool isEncounter = true;

			var gameController = EndGameDataContainer.Instance.GameOverAction.GameController;

			// The boss is shown as the dungeon card with isEncounter false; otherwise the current
			// encounter is shown, or the stairs card when there is none.
			if (gameController.IsCurrentChallengeBoss())
			{
				enemy = gameController.DungeonCardController;
				isEncounter = false;
			}
			else
			{
				var encounter = gameController.CurrentEncounterCardController;
				if (encounter != null)
				{
					enemy = gameController.CurrentEncounterCardController;
				}
				else
				{
					enemy = gameController.StairsCardController;
				}
			}

			if (enemy != null)
			{
				FullCardPanel.gameObject.SetActive(true);
				FullCardPanel.ShowCard(enemy, isEncounter);
			}
		}
	}

	public void ShowDungeon()
	{
		if (EndGameDataContainer.Instance != null)
		{
			var dungeon = EndGameDataContainer.Instance.GameOverAction.GameController.DungeonCardController;
			
			FullCardPanel.gameObject.SetActive(true);
			FullCardPanel.ShowCard(dungeon, true);
		}
	}

	public void ShareClicked()
	{
		ScreenshotPanel.gameObject.SetActive(true);
		StartCoroutine(ShareScreenshot());
		
	}

	/// <summary>
	/// Hides the buttons and waits a frame, then shares a screenshot with _sharingText and restores
	/// the buttons. The result message shows for 3 seconds and fades over
	/// GameConstants.FadeDuration before the panel is hidden.
	/// </summary>
	IEnumerator ShareScreenshot()
	{
		string subject = "Screenshot from One Deck Dungeon";
		string title = "Share Screenshot";
		
		ButtonPanel.gameObject.SetActive(false);

		// wait a frame so that all of the elements are added
		yield return null;
		
		yield return StartCoroutine(ScreenshotPanel.ShareScreenshotWithText(_sharingText, subject, title));

		ScreenshotPanel.gameObject.SetActive(false);
		ButtonPanel.gameObject.SetActive(true);

		// ShareSuccess is read only after the share coroutine has finished.
		string resultMessage = ScreenshotPanel.ShareSuccess
			? "Screenshot shared!"
			: "Could not share screenshot, please try again.";

		ShareResultPanel.gameObject.SetActive(true);
		ShareResultPanel.alpha = 1f;
		ShareResultLabel.text = resultMessage;

		yield return new WaitForSeconds(3f);

		// The fade runs during the wait that follows, so the panel is hidden only once it has
		// faded out.
		ShareResultPanel.DOFade(0, GameConstants.FadeDuration);
		
		yield return new WaitForSeconds(GameConstants.FadeDuration);

		ShareResultPanel.gameObject.SetActive(false);
	}


		/// <summary>
		/// After the check-mark check, goes to the campaign menu when the container holds a
		/// campaign, and otherwise to the root menu.
		/// </summary>
		public void QuitClicked()
		{
			InterruptQuitIfNecessary(() =>
			{
				if (EndGameDataContainer.Instance != null
					&& EndGameDataContainer.Instance.Campaign != null)
				{
					MenuController.PopToViewController("Campaign");
				}
				else
				{
					MenuController.PopToRootViewController();
				}
			});
		}

		private void InterruptQuitIfNecessary(System.Action originalAction)
		{
			// If any checklist still has check-marks, the confirmation is shown and the action is
			// stored; otherwise the action runs at once. The message is singular only when exactly
			// one checklist exists.
			if (_checklists.Any(c => c.CheckmarksRemaining > 0))
			{
				QuitConfirmPanel.SetActive(true);

				if (_checklists.Count == 1)
				{
					QuitConfirmLabel.text = "Your hero still has check-marks to apply to their progression upgrades. Are you sure you want to forfeit the check-marks?";
				}
				else
				{
					QuitConfirmLabel.text = "Your heroes still have check-marks to apply to their progression upgrades. Are you sure you want to forfeit the check-marks?";
				}

				_originalQuitAction = originalAction;
			}
			else
			{
				originalAction();
			}
		}

		public void QuitConfirmClicked()
		{
			// Runs the stored action once; clearing it keeps a second click from repeating it.
			if (_originalQuitAction != null)
			{
				_originalQuitAction();
				_originalQuitAction = null;
			}
		}

		public void NewGameClicked()
		{
			InterruptQuitIfNecessary(() =>
			{
				var previousContainer = EndGameDataContainer.Instance;
				// A campaign is carried into a persistent new-game container; without one, no
				// container is created here.
				if (previousContainer != null
					 && previousContainer.Campaign != null)
				{
					NewGameDataContainer.CreateInstance(true, previousContainer.Campaign);
				}

				MenuController.PushViewController("NewGame");
			});
		}

		public void TryAgainClicked()
		{
			InterruptQuitIfNecessary(() =>
			{
				var previousContainer = EndGameDataContainer.Instance;
				// Needs an end-game container, unlike the other actions. It creates a persistent
				// new-game container set up from the finished game, then pushes the Loading view.
				var container = NewGameDataContainer.CreateInstance(true, previousContainer.Campaign);
				
				container.ConfigureFromGame(previousContainer.GameOverAction.GameController.Game);

				MenuController.PushViewController("Loading");
			});
		}
	}
}
