/*
 * Drives the new-game setup screen. Start builds one selectable view per hero and per dungeon from
 * throwaway GameController instances, sorts them, and attaches listeners to each toggle that
 * enforce selection limits, show purchase prompts and hand out campaign checklists. Selection
 * state lives in the toggles of the two grids plus the two private checklist fields. StartGame
 * reads the toggles back by GameObject name, validates the counts and writes heroes, dungeon and
 * checklists into the NewGameDataContainer singleton before pushing the loading view. The deck,
 * potion, sorting and purchase handlers read and change that same singleton, and they look views
 * up by name, so every view's name must equal its card identifier.
 */
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace Handelabra.OneDeckDungeon.View
{
	public class NewGameViewController : ViewController
	{
		public ScrollRect HeroScrollView;
		public GridLayoutGroup HeroGrid;
		public NewGameHeroItemView HeroItemPrefab;

		public ScrollRect DungeonScrollView;
		public GridLayoutGroup DungeonGrid;
		public NewGameDungeonItemView DungeonItemPrefab;

		public ColorLibrary HighlightColorLibrary;
        public SpriteAtlas DungeonUnselectedSpriteAtlas;
        public SpriteAtlas DungeonSelectedSpriteAtlas;

		public FullCardPanel FullCardPanel;
		public GameObject HintPopup;

		public Image DungeonSelectHeading;
		public Image HeroSelectHeading;
		public TextMeshProUGUI HeroSelectLabel;

		public Toggle HeroProgressionToggle;
		public Button SwapChecklistsButton;

		public GameObject CampaignDifficultyWarningPanel;
		public TextMeshProUGUI CampaignDifficultyWarningLabel;

		public PurchasePanel PurchasePanel;

		public Button DeckButton;
		public TextMeshProUGUI DeckButtonLabel;

		public TogglePotionButton TogglePotionButton;

		public TextMeshProUGUI DungeonSortingLabel;
		public TextMeshProUGUI HeroSortingLabel;

		/// <summary>
		/// Upper bound on heroes that can be toggled on at once. It starts at 2 and is lowered to 1
		/// by tutorial hint mode or replaced by the campaign's NumberOfHeroes.
		/// </summary>
		private int _maxNumberOfHeroes = 2;
		/// <summary>
		/// Identifier of the most recently accepted hero. With a limit of 2 it is shielded from
		/// eviction, so picking a third hero drops the older of the two.
		/// </summary>
		private string _lastHeroSelected;
		/// <summary>
		/// Campaign checklist controllers, one per campaign checklist. This is created only when a
		/// campaign is set and stays null otherwise.
		/// </summary>
		[NonSerialized] private List<ChecklistController> _campaignChecklists;
		/// <summary>
		/// Maps a hero identifier (the view name) to the campaign checklist assigned to it. It is
		/// null outside a campaign, and the toggle handlers use that null as their "not a campaign"
		/// test.
		/// </summary>
		[NonSerialized] private Dictionary<string, ChecklistController> _heroToCampaignChecklists;

		void Start()
		{
			MusicHelper.EnsureMusicIsPlaying("MainMenu");

			// The container may not exist yet, so one is created here, and every later Instance
			// lookup in this class depends on that.
			var newgame = NewGameDataContainer.Instance;
			if (newgame == null)
			{
				newgame = NewGameDataContainer.CreateInstance();
			}

			bool hintMode = false;
			if (newgame.Campaign != null)
			{
				// the campaign may say it allows 1 or 2 heroes
				_maxNumberOfHeroes = newgame.Campaign.NumberOfHeroes;
				HeroSelectLabel.text = (_maxNumberOfHeroes == 1) ? "Choose a Hero" : "Choose Two Heroes";

				// checklists always used
				HeroProgressionToggle.gameObject.SetActive(false);

				_campaignChecklists = new List<ChecklistController>();
				foreach (var checklist in newgame.Campaign.Checklists)
				{
                    // Each controller wraps a campaign checklist with no hero attached. These form
                    // a shared pool that heroes borrow from as they are selected.
                    var controller = new ChecklistController(checklist, null, newgame.Campaign, null);
					_campaignChecklists.Add(controller);
				}

				_heroToCampaignChecklists = new Dictionary<string, ChecklistController>();

				// Swapping only has something to trade when two heroes can carry checklists.
				if (_maxNumberOfHeroes > 1)
				{
					SwapChecklistsButton.gameObject.SetActive(true);
				}
			}
			else
			{
				// Hint mode needs both prefs to be true and only applies outside a campaign. The
				// show flag is cleared at once, so the hint appears on a single visit only.
				hintMode = PlayerPrefsX.GetBool("ShowNewGameHint") && PlayerPrefsX.GetBool("EnableHints");
				if (hintMode)
				{
                    PlayerPrefsX.SetBool("ShowNewGameHint", false);
                    HintPopup.SetActive(true);
					// A tutorial run is pinned to Novice difficulty and one hero.
					newgame.Difficulty = Difficulty.Novice;
					newgame.IsTutorial = true;
					_maxNumberOfHeroes = 1;
					HeroSelectLabel.text = "Choose a Hero";
    			}
			}

			// Heroes
			HeroGrid.transform.DestroyAllChildren();
			// Each hero's card controller comes from a one-hero game in DragonsCave, so every card
			// starts on its single-player side. ConfigureAllHeroes rebuilds these cards when two
			// heroes are chosen.
			var fakeHeroes = new List<HeroCardController>();
			foreach (var identifier in GameConstants.AvailableHeroes)
			{
				var fakeGame = new Engine.Model.Game("DragonsCave", new string[] { identifier }, GameConstants.CoreGamePotions);
				var gc = new GameController(fakeGame);
				var fakeHero = gc.HeroCardControllers.First();
				fakeHeroes.Add(fakeHero);
			}

			// The sort mode is stored as an int pref and cast back to the enum. The named default
			// applies when the pref is absent.
			var heroSorting = (GameConstants.CardSorting)PlayerPrefsX.GetInt("HeroSorting", (int)GameConstants.HeroSortingDefaultValue);
			var sortedHeroes = SortHeroCards(fakeHeroes, heroSorting);
			foreach (var cc in sortedHeroes)
			{
				NewGameHeroItemView view = UnityEngine.Object.Instantiate(HeroItemPrefab, HeroGrid.transform);
				// The view name must be the hero identifier, because Find, the checklist map keys
				// and StartGame all work from toggle or view names.
				view.name = cc.Identifier;
				view.gameObject.SetActive(true);
				view.ShowFullCard.FullCardPanel = this.FullCardPanel;

				view.Configure(cc, true);

		        // progression
		        UpdateProgression(view);

				// setup toggle
				DoubleClickToggle toggle = view.Toggle;
                toggle.OnDoubleClick.AddListener(view.ShowFullCard.Show);

				// setup listener
				toggle.onValueChanged.AddListener((bool selected) =>
				{
					Debug.Log("Selected: " + cc.Identifier);
					DoubleClickToggle[] heroToggles = HeroGrid.GetComponentsInChildren<DoubleClickToggle>();

					EffectsHelper.PlayEffect("PointerDown");

					if (selected)
					{
						if (DLCHelper.IsHeroPlayable(cc.Identifier))
						{
							ChecklistController assignedChecklist = null;

							// If this selection pushes the count over the limit, one other
							// selected hero is turned off. Example with a limit of 2: A then B are
							// selected (last is B), then C is selected; the count is 3, the
							// candidates are A and B, B is excluded, and A is turned off. With a
							// limit of 1 the only candidate is the previous hero.
							if (heroToggles.Count(t => t.isOn) > _maxNumberOfHeroes)
							{
								var other = heroToggles.Where(t => t != toggle && t.isOn);
								if (_maxNumberOfHeroes >= 2)
								{
									other = other.Where(t => t.name != _lastHeroSelected);
								}
								var otherToggle = other.First();
								// Setting isOn fires that toggle's own listener synchronously,
								// which runs the deselect branch for the evicted hero.
								otherToggle.isOn = false;

								if (_heroToCampaignChecklists != null && _heroToCampaignChecklists.ContainsKey(otherToggle.name))
								{
									assignedChecklist = _heroToCampaignChecklists[otherToggle.name];
									_heroToCampaignChecklists.Remove(otherToggle.name);
								}
							}
							_lastHeroSelected = cc.Identifier;

							if (_heroToCampaignChecklists != null)
							{
								// search for an unused assigned checklist
								if (assignedChecklist == null)
								{
									// Takes the first pooled checklist that is not already a value
									// in the map. If every checklist is taken, the hero gets no
									// map entry.
									assignedChecklist = _campaignChecklists.Except(_heroToCampaignChecklists.Values).FirstOrDefault();
								}
								if (assignedChecklist != null)
								{
									_heroToCampaignChecklists[toggle.name] = assignedChecklist;
								}
							}
						}
						else
						{
							// An unplayable hero bounces back off, which re-enters this listener
							// with selected false, and the purchase panel opens instead.
							toggle.isOn = false;
							ShowPurchasePanel(cc);
						}
					}
					else 
					{
						if (_heroToCampaignChecklists != null && _heroToCampaignChecklists.ContainsKey(cc.Identifier))
						{
							_heroToCampaignChecklists.Remove(cc.Identifier);
						}
					}

					// multiplayer
					ConfigureAllHeroes(heroToggles.Count(t => t.isOn) == 2);
					if (newgame.Campaign != null)
					{
						// Only campaigns refresh progression on every toggle change. Outside a
						// campaign, progression is set once per view in Start.
						UpdateAllHeroProgression();
					}
				});

				var identifier = cc.Identifier;
				// Tints the toggle's selection graphic with the per-identifier highlight color
				// when the library defines one.
				if (HighlightColorLibrary.colors.ContainsKey(identifier))
				{
					toggle.graphic.color = HighlightColorLibrary.colors[identifier];
				}
			}

			// Dungeons
			var availableDungeons = (newgame.Campaign == null ? GameConstants.AvailableDungeons : newgame.Campaign.RequiredDungeonIdentifiers);
			
			var fakeBosses = new List<DungeonCardController>();
			foreach (var identifier in availableDungeons)
			{
				// The Paladin is only there to build a valid game so the dungeon card controller
				// can be taken from it.
				var fakeGame = new Engine.Model.Game(identifier, new string[] { "Paladin" }, GameConstants.CoreGamePotions);
				var gc = new GameController(fakeGame);
				fakeBosses.Add(gc.DungeonCardController);
			}
			
			var sorting = (GameConstants.CardSorting)PlayerPrefsX.GetInt("DungeonSorting", (int)GameConstants.DungeonSortingDefaultValue);
			var sortedBosses = SortDungeonCards(fakeBosses, sorting);
			foreach (var dc in sortedBosses)
			{
				NewGameDungeonItemView view = UnityEngine.Object.Instantiate(DungeonItemPrefab, DungeonGrid.transform);
				view.name = dc.Identifier;
				view.gameObject.SetActive(true);
				view.ShowFullCard.FullCardPanel = this.FullCardPanel;
				view.ShowFullCard.OverrideShowFrontSide = true;
				// sortedBosses is a deferred LINQ query, so the playable-first ordering is
				// re-evaluated each time the full-card panel enumerates it.
				view.ShowFullCard.ContextCards = sortedBosses.Cast<CardController>();
				view.Configure(dc, newgame.Campaign);

				// setup toggle
				DoubleClickToggle toggle = view.Toggle;
                toggle.OnDoubleClick.AddListener(view.ShowFullCard.Show);
				
				// setup listener
				toggle.onValueChanged.AddListener((bool selected) =>
                {
					Debug.Log("Selected: " + dc.Identifier);
					EffectsHelper.PlayEffect("PointerDown");
					if (selected)
					{
						if (DLCHelper.IsDungeonPlayable(dc.Identifier))
						{
							string lastSelected = null;
							// Dungeons are single-select. Every other toggle is forced off, and
							// the name of the one that was on is remembered for the potion reset
							// check.
							DoubleClickToggle[] dungeonToggles = DungeonGrid.GetComponentsInChildren<DoubleClickToggle>();
							var others = dungeonToggles.Where(t => t != toggle);
							foreach (var other in others)
							{
								if (other.isOn)
								{
									lastSelected = other.name;
								}
								// Turning off a selected dungeon runs its listener, which restores
								// its sprite and hides the deck and potion buttons. That is why
								// the buttons are shown again only after this loop.
								other.isOn = false;
							}

							// Selected and unselected art are looked up by the boss identifier,
							// not the dungeon identifier.
							view.CardImage.sprite = DungeonSelectedSpriteAtlas.GetSprite(dc.BossController.Identifier);
							ShowDeckButton(dc);
							ShowPotionButton(dc, lastSelected);
						}
						else
						{
							toggle.isOn = false;
							ShowPurchasePanel(dc);
						}
					}
					else
					{
						view.CardImage.sprite = DungeonUnselectedSpriteAtlas.GetSprite(dc.BossController.Identifier);
						DeckButton.gameObject.SetActive(false);
                        TogglePotionButton.gameObject.SetActive(false);
                    }
				});
				var identifier = dc.Identifier;
				if (HighlightColorLibrary.colors.ContainsKey(identifier))
				{
					toggle.graphic.color = HighlightColorLibrary.colors[identifier];
				}

				// tutorial
				if (hintMode && dc.Identifier == "DragonsCave")
				{
					// This fires the listener above, so the tutorial dungeon goes through the
					// normal selection path.
					toggle.isOn = true;
				}
			}

			// reset position
			DungeonScrollView.horizontalNormalizedPosition = 0f;
			HeroScrollView.horizontalNormalizedPosition = 0f;
            DeckButton.gameObject.SetActive(false);
            TogglePotionButton.gameObject.SetActive(false);
            UpdateSortingLabel(DungeonSortingLabel, "DungeonSorting", GameConstants.DungeonSortingDefaultValue);
			UpdateSortingLabel(HeroSortingLabel, "HeroSorting", GameConstants.HeroSortingDefaultValue);
		}

		void ShowPurchasePanel(CardController card)
		{
			Debug.Log("ShowPurchasePanel: " + card.Identifier);
			this.PurchasePanel.gameObject.SetActive(true);
			// The first callback receives the purchase outcome and the second runs when the panel
			// closes. On success the matching toggle is turned on again, and because the card is
			// now playable the normal selection logic runs.
			this.PurchasePanel.Configure(card, success => 
			{
				if (success)
				{
					UpdateAllPurchaseIndicators();
					if (card.CardType == CardType.Dungeon)
					{
						// Find depends on view names matching card identifiers.
						var matchingView = DungeonGrid.transform.Find(card.Identifier);
						var toggle = matchingView.GetComponent<Toggle>();
						toggle.isOn = true;
					}
					else if (card.CardType == CardType.Hero)
					{
						var matchingView = HeroGrid.transform.Find(card.Identifier);
						var toggle = matchingView.GetComponent<Toggle>();
						toggle.isOn = true;
					}
				}
			}, () => 
			{
				this.PurchasePanel.gameObject.SetActive(false);
				UpdateAllPurchaseIndicators();
			});
		}

		void UpdateAllPurchaseIndicators()
		{
			var dungeonViews = DungeonGrid.transform.GetComponentsInChildren<NewGameDungeonItemView>();
			foreach (var dungeonView in dungeonViews)
			{
				dungeonView.UpdatePurchaseIndicator();
			}
			var heroViews = HeroGrid.transform.GetComponentsInChildren<NewGameHeroItemView>();
			foreach (var heroView in heroViews)
			{
				heroView.UpdatePurchaseIndicator();
			}
		}

		/// <summary>
		/// Chooses which checklist a hero view shows. In a campaign, a selected hero gets its
		/// mapped checklist with its saved focus and basic skill restored, and an unselected or
		/// unmapped hero gets none. Outside a campaign, the hero's saved checklist is used when the
		/// progression toggle is on, and none otherwise.
		/// </summary>
		void UpdateProgression(NewGameHeroItemView view)
		{
			ChecklistController checklist = null;
			var newgame = NewGameDataContainer.Instance;

			if (newgame.Campaign != null)
			{
				if (view.Toggle.isOn)
				{
					if (_heroToCampaignChecklists.ContainsKey(view.name))
					{
						checklist = _heroToCampaignChecklists[view.name];

						// use per-hero checklist
						if (checklist.Checklist.ChoosableFocuses.Count() > 0)
						{
							var campaignFocusKey = GameConstants.GetCampaignChecklistFocusKey(view.name);
							// The focus is saved per hero and defaults to the first choosable
							// focus. It is written onto the shared campaign checklist, so after a
							// swap the hero's own choice is applied to the checklist it received.
							var savedFocus = PlayerPrefsX.GetString(campaignFocusKey, checklist.Checklist.ChoosableFocuses.First().Identifier);
							checklist.Checklist.SetChosenFocus(savedFocus);
						}
						if (checklist.Checklist.ActiveTalents.Any(t => t.TalentType == TalentType.BasicSkill))
						{
							var campaignSkillKey = GameConstants.GetCampaignChecklistBasicSkillKey(view.name);
							// The saved basic skill defaults to the first basic skill definition
							// and is likewise applied per hero.
							var savedSkill = PlayerPrefsX.GetString(campaignSkillKey, checklist.Checklist.BasicSkillCardDefinitions.First().Identifier);
							checklist.Checklist.SetChosenBasicSkill(savedSkill);
						}
					}
				}
				else 
				{
					view.ConfigureWithChecklist(null);
				}
			}
			else if (HeroProgressionToggle.isOn)
			{
				// load saved upgrade level
				var serializedChecklist = GameSerializer.LoadOrCreateChecklist(view.name, "BaseGameChecklist");
				checklist = new ChecklistController(serializedChecklist, null, null, view.name);
			}

			view.ConfigureWithChecklist(checklist);
		}

		public void UpdateAllHeroProgression()
		{
			var heroViews = HeroGrid.transform.GetComponentsInChildren<NewGameHeroItemView>();
			foreach (var heroView in heroViews)
			{
				UpdateProgression(heroView);
			}
		}

		void ConfigureAllHeroes(bool multiplayer)
		{
			// Side 2 is the two-player side of a hero card and side 1 is the solo side.
			int newCardSide = multiplayer ? 2 : 1;
			var heroViews = HeroGrid.transform.GetComponentsInChildren<NewGameHeroItemView>();
			foreach (var heroView in heroViews)
			{
				var hero = heroView.Card.ToHero();
				// Only cards already on the wrong side are rebuilt, which keeps repeated calls
				// cheap.
				if (hero.CardSide != newCardSide)
				{
					string[] heroes;
					if (multiplayer)
					{
						// Any second hero works here; it only has to make a two-hero game.
						// Example: Mage gets {Mage, Archer}, and Archer gets {Archer, Mage},
						// because a hero cannot partner itself.
						var partner = (hero.Identifier == "Archer") ? "Mage" : "Archer";
						heroes = new string[] { hero.Identifier, partner };
					}
					else
					{
						heroes = new string[] { hero.Identifier };
					}
					var fakeGame = new Engine.Model.Game("DragonsCave", heroes, GameConstants.CoreGamePotions);
					var gc = new GameController(fakeGame);
					heroView.Configure(gc.HeroCardControllers.First(), true);
				}
			}
		}

		public void ActuallyStartGame()
		{
            EffectsHelper.PlayEffect("EndEncounter");
            MenuController.PushViewController("Loading");
		}

		/// <summary>
		/// Returns the DungeonCardView on the first dungeon toggle that is on. It returns null when
		/// none is on or the component is missing.
		/// </summary>
		DungeonCardView GetSelectedDungeon()
		{
			DungeonCardView dungeonView = null;
			var toggles = DungeonGrid.GetComponentsInChildren<Toggle>();
			var selected = toggles.Where(t => t.isOn).FirstOrDefault();
			if (selected != null)
			{
				dungeonView = selected.GetComponent<DungeonCardView>();
			}
			return dungeonView;
		}

		public void StartGame() 
		{
			var newgame = NewGameDataContainer.Instance;
			bool valid = true;

			var heroToggles = HeroGrid.GetComponentsInChildren<Toggle>();
			// heroes and bosses are deferred queries over the toggles, re-run at each Count,
			// AddRange and foreach below.
			var heroes = heroToggles.Where(t => t.isOn).Select(t => t.name);

			var dungeonToggles = DungeonGrid.GetComponentsInChildren<Toggle>();
			var bosses = dungeonToggles.Where(t => t.isOn).Select(t => t.name);

			int heroCount = heroes.Count();
			// Between one and two heroes are required, and in a campaign it must be exactly the
			// campaign's count. Every failed check bounces its heading, so both headings can
			// bounce at once.
			if (heroCount == 0 || heroCount > 2 || (newgame.Campaign != null && heroCount != newgame.Campaign.NumberOfHeroes))
			{
				valid = false;
				BounceHeading(HeroSelectHeading);
			}

			if (bosses.Count() != 1)
			{
				valid = false;
				BounceHeading(DungeonSelectHeading);
			}

			if (valid)
			{
				newgame.Heroes.Clear();
				newgame.Heroes.AddRange(heroes);
				newgame.Dungeon = bosses.First();

                // The chosen difficulty is persisted as the future default before the game starts.
                PlayerPrefsX.SetInt("DifficultyLevel", (int)newgame.Difficulty);
				PlayerPrefsX.Save();

				if (HeroProgressionToggle.isOn || newgame.Campaign != null)
				{
					// update checklists and store in data container
					foreach (var heroKey in heroes)
					{
						var heroView = HeroGrid.transform.Find(heroKey);
						var showFullCard = heroView.GetComponent<ShowFullCard>();
						// Each selected hero's checklist is taken from the ShowFullCard on its
						// view, which UpdateProgression configured.
						newgame.Checklists[heroKey] = showFullCard.Checklist.Checklist;
					}
				}

				if (newgame.Campaign != null)
				{
					// Going below the campaign's lowest difficulty shows a confirmation panel
					// instead of starting the game here.
					if (newgame.Campaign.LowestDifficulty != null && newgame.Difficulty < newgame.Campaign.LowestDifficulty)
					{
						CampaignDifficultyWarningPanel.SetActive(true);
						CampaignDifficultyWarningLabel.text = string.Format("Playing this game on {0} difficulty will reduce your gauntlet run's scoring level from {1}. Are you sure?", GameConstants.DifficultyNames[newgame.Difficulty], GameConstants.DifficultyNames[newgame.Campaign.LowestDifficulty.Value]);
					}
					else
					{
						ActuallyStartGame();
					}
				}
				else
				{
					ActuallyStartGame();
				}
			}
		}

		void BounceHeading(Image heading)
		{
			// Two yoyo loops scale the heading up to 1.2 and back, so it ends at its original
			// size.
			heading.transform.DOScale(1.2f, GameConstants.ControlBounceDuration).SetLoops(2, LoopType.Yoyo);
		}

		public void SwapChecklists()
		{
			// With one hero mapped, it moves to the first pooled checklist it doesn't already
			// hold. With two, their checklists are exchanged. With none, only the refresh runs.
			if (_heroToCampaignChecklists.Count == 1)
			{
				// one -> other
				var current = _heroToCampaignChecklists.First();
				var other = _campaignChecklists.First(c => c != current.Value);
				_heroToCampaignChecklists[current.Key] = other;
			}
			else if (_heroToCampaignChecklists.Count == 2)
			{
				// Both entries are copied before either write, so the exchange does not read a
				// value it just overwrote.
				var first = _heroToCampaignChecklists.First();
				var last = _heroToCampaignChecklists.Last();
				_heroToCampaignChecklists[first.Key] = last.Value;
				_heroToCampaignChecklists[last.Key] = first.Value;
			}
			UpdateAllHeroProgression();
		}

		public void DeckButtonClicked()
		{
			var view = GetSelectedDungeon();
			if (view != null)
			{
				var newgame = NewGameDataContainer.Instance;
				var dungeon = view.Card as DungeonCardController;
				// Cycles newgame.DeckTypes by the dungeon's expansion. A count of 2 means hybrid.
				// Base dungeons alternate standard and hybrid, and forest dungeons alternate
				// forest and hybrid.
				if (dungeon.ExpansionIdentifier == "BaseGame")
				{
					// core game can swap between standard or hybrid decks
					if (newgame.DeckTypes.Count == 1)
					{
						newgame.SetDeckTypes(DeckType.BaseGame, DeckType.ForestOfShadows);
					}
					else
					{
						newgame.SetDeckTypes(DeckType.BaseGame);
					}
				}
				else if (dungeon.ExpansionIdentifier == "ForestOfShadows")
				{
					// forest of shadows can swap between forest or hybrid decks
					if (newgame.DeckTypes.Count == 1)
					{
						newgame.SetDeckTypes(DeckType.BaseGame, DeckType.ForestOfShadows);
					}
					else
					{
						newgame.SetDeckTypes(DeckType.ForestOfShadows);
					}
				}
				else
				{
					// other dungeons cycle through standard, forest and hybrid decks
					if (newgame.DeckTypes.Count == 2)
					{
						newgame.SetDeckTypes(DeckType.BaseGame);
					}
					else if (newgame.DeckTypes.First() == DeckType.BaseGame)
					{
						newgame.SetDeckTypes(DeckType.ForestOfShadows);
					}
					else
					{
						newgame.SetDeckTypes(DeckType.BaseGame, DeckType.ForestOfShadows);
					}
				}
				UpdateDeckButtonLabel();
			}
		}

		void ShowDeckButton(DungeonCardController dungeon)
		{
			// The deck button appears only when the forest deck is playable. Otherwise it stays
			// hidden.
			if (DLCHelper.IsDeckPlayable(DeckType.ForestOfShadows))
			{
				var newgame = NewGameDataContainer.Instance;
                DeckButton.gameObject.SetActive(true);
                bool reset = false;
                // A single deck from the other expansion cannot be reached by this dungeon's
                // toggle cycle, so the dungeon defaults are restored. Example: forest-only is
                // chosen, then a base dungeon is picked, and the decks reset. Other dungeons never
                // reset here.
                if (dungeon.ExpansionIdentifier == "BaseGame")
				{
					// core game can swap between standard or hybrid decks
					if (newgame.DeckTypes.Count == 1 && newgame.DeckTypes.Contains(DeckType.ForestOfShadows))
					{
						reset = true;
					}
				}
				else if (dungeon.ExpansionIdentifier == "ForestOfShadows")
				{
					// forest of shadows can swap between forest or hybrid decks
					if (newgame.DeckTypes.Count == 1 && newgame.DeckTypes.Contains(DeckType.BaseGame))
					{
						reset = true;
					}
				}

				if (reset)
				{
					newgame.SetDefaultDeckTypes(dungeon);
					UpdateDeckButtonLabel();
				}
			}
		}

		void UpdateDeckButtonLabel()
		{
			string label = "Hybrid Deck";
			var newgame = NewGameDataContainer.Instance;
			// Two deck types always read as hybrid.
			if (newgame.DeckTypes.Count == 1)
			{
				switch (newgame.DeckTypes.First())
				{
					case DeckType.BaseGame:
						label = "Standard Deck";
						break;
					case DeckType.ForestOfShadows:
						label = "Forest Deck";
						break;
				}
			}
			DeckButtonLabel.text = label;
		}

		void ShowPotionButton(DungeonCardController dungeon, string lastSelected)
		{
			// The potion button is gated on the Cure potion being playable.
			if (DLCHelper.IsInitialPotionPlayable("Cure"))
			{
				var newgame = NewGameDataContainer.Instance;
				TogglePotionButton.gameObject.SetActive(true);
				// reset potion cards if switching from base game to forest of shadows or vice versa
				if (lastSelected == null ||
				    (GameConstants.ForestOfShadowsDungeons.Contains(dungeon.Identifier) && !GameConstants.ForestOfShadowsDungeons.Contains(lastSelected)) ||
				    (!GameConstants.ForestOfShadowsDungeons.Contains(dungeon.Identifier) && GameConstants.ForestOfShadowsDungeons.Contains(lastSelected)))
				{
					newgame.SetDefaultPotions(dungeon.Identifier);
				}
				TogglePotionButton.UpdateLabels();
			}
		}

		public void ToggleDungeonSorting()
		{
			var sorting = (GameConstants.CardSorting)PlayerPrefsX.GetInt("DungeonSorting", (int)GameConstants.DungeonSortingDefaultValue);
			// Cycles ReleaseDate, Alphabetical, Difficulty, then back to ReleaseDate. Any other
			// stored value passes through unchanged.
			switch (sorting)
			{
				case GameConstants.CardSorting.ReleaseDate:
					sorting = GameConstants.CardSorting.Alphabetical;
					break;
				case GameConstants.CardSorting.Alphabetical:
					sorting = GameConstants.CardSorting.Difficulty;
					break;
				case GameConstants.CardSorting.Difficulty:
					sorting = GameConstants.CardSorting.ReleaseDate;
					break;
			}

			PlayerPrefsX.SetInt("DungeonSorting", (int)sorting);
			UpdateSortingLabel(DungeonSortingLabel, "DungeonSorting", GameConstants.DungeonSortingDefaultValue);

			var dungeonViews = DungeonGrid.GetComponentsInChildren<NewGameDungeonItemView>();
			var dungeons = dungeonViews.Select(view => view.Card).Cast<DungeonCardController>();
			var sortedDungeons = SortDungeonCards(dungeons, sorting);
			// Moving each view to the end in sorted order reorders the grid without recreating
			// views, so toggle states and configured cards are kept.
			foreach (var dungeon in sortedDungeons)
			{
				var view = dungeonViews.Where(v => v.Card == dungeon).First();
				view.transform.SetAsLastSibling();
				view.ShowFullCard.ContextCards = sortedDungeons.Cast<CardController>();
			}
		}

		public void ToggleHeroSorting()
		{
			var sorting = (GameConstants.CardSorting)PlayerPrefsX.GetInt("HeroSorting", (int)GameConstants.HeroSortingDefaultValue);
			// Heroes have only two modes. A stored Difficulty value has no case here and is saved
			// back unchanged.
			switch (sorting)
			{
				case GameConstants.CardSorting.ReleaseDate:
					sorting = GameConstants.CardSorting.Alphabetical;
					break;
				case GameConstants.CardSorting.Alphabetical:
					sorting = GameConstants.CardSorting.ReleaseDate;
					break;
			}

			PlayerPrefsX.SetInt("HeroSorting", (int)sorting);
			UpdateSortingLabel(HeroSortingLabel, "HeroSorting", GameConstants.HeroSortingDefaultValue);

			var heroViews = HeroGrid.GetComponentsInChildren<NewGameHeroItemView>();
			var heroes = heroViews.Select(view => view.Card).Cast<HeroCardController>();

			var sortedHeroes = SortHeroCards(heroes, sorting);
			foreach (var hero in sortedHeroes)
			{
				var view = heroViews.Where(v => v.Card == hero).First();
				view.transform.SetAsLastSibling();
			}
		}

		void UpdateSortingLabel(TextMeshProUGUI label, string key, GameConstants.CardSorting defaultValue)
		{
			var sorting = (GameConstants.CardSorting)PlayerPrefsX.GetInt(key, (int)defaultValue);
			string text = null;
			// An unrecognised stored value leaves the label text null.
			switch (sorting)
			{
				case GameConstants.CardSorting.ReleaseDate:
					text = "Release Date";
					break;
				case GameConstants.CardSorting.Alphabetical:
					text = "Alphabetical";
					break;
				case GameConstants.CardSorting.Difficulty:
					text = "Difficulty";
					break;
			}
			label.text = text;
		}

		IEnumerable<DungeonCardController> SortDungeonCards(IEnumerable<DungeonCardController> cards, GameConstants.CardSorting sorting)
		{
			IEnumerable<DungeonCardController> sorted = cards.AsEnumerable();
			switch (sorting)
			{
				case GameConstants.CardSorting.ReleaseDate:
					// A dungeon missing from AvailableDungeons gets index -1 and sorts first.
					sorted = sorted.OrderBy(h => GameConstants.AvailableDungeons.IndexOf(h.Identifier));
					break;
				case GameConstants.CardSorting.Alphabetical:
					// Every occurrence of "The " is removed before comparing, so "The Tower" sorts
					// as "Tower".
					sorted = sorted.OrderBy(h => h.Title.Replace("The ", string.Empty));
					break;
				case GameConstants.CardSorting.Difficulty:
					sorted = sorted.OrderBy(h => h.DungeonDifficulty).ThenBy(h => h.Title.Replace("The ", string.Empty));
					break;
			}
			// Playable dungeons come first and unplayable ones follow. Both Where filters keep the
			// sort order because OrderBy is stable. The result is deferred, so playability is
			// checked whenever it is enumerated.
			var colors = sorted.Where(h => DLCHelper.IsDungeonPlayable(h.Identifier)).Concat(sorted.Where(h => !DLCHelper.IsDungeonPlayable(h.Identifier)));
			return colors;
		}

		IEnumerable<HeroCardController> SortHeroCards(IEnumerable<HeroCardController> cards, GameConstants.CardSorting sorting)
		{
			IEnumerable<HeroCardController> sorted = cards.AsEnumerable();
			switch (sorting)
			{
				case GameConstants.CardSorting.ReleaseDate:
					// Release order is the hero's index in AvailableHeroes, and a missing
					// identifier sorts first at -1.
					sorted = sorted.OrderBy(h => GameConstants.AvailableHeroes.IndexOf(h.Identifier));
					break;
				case GameConstants.CardSorting.Alphabetical:
					sorted = sorted.OrderBy(h => h.Title);
					break;
			}
			// Playable heroes come first, with the same stable, deferred split as the dungeons.
			var colors = sorted.Where(h => DLCHelper.IsHeroPlayable(h.Identifier)).Concat(sorted.Where(h => !DLCHelper.IsHeroPlayable(h.Identifier)));
			return colors;
		}
	}
}
