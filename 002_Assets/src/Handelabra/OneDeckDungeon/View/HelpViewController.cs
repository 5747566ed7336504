/*
 * Shows help pages described by a data file, each page being a prefab loaded from Resources/Help
 * and set as the content of a scroll view. Awake parses the data model, and
 * ConfigureWithParameters may pick a starting page from a section id and a page id. Start then
 * builds the section index and shows that page, or the first page if none was picked. Next and
 * previous buttons step through the model's page order, and ShowForGameState opens this screen
 * modally at the page that matches a game state.
 */
namespace Handelabra.OneDeckDungeon.View
{
    using System;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using Handelabra.OneDeckDungeon.Engine.Model;
    using Handelabra.OneDeckDungeon.Engine;

    public class HelpViewController : ViewController
    {
        public TextAsset HelpDataFile;

        public HelpIndexButton IndexButtonPrefab;

        public GameObject LandscapeIndexPanel;

        public ScrollRect ScrollView;

        public GameObject PageParent;

        public GameObject NextButton;

        public GameObject PreviousButton;

        /// <summary>
        /// Both ConfigureWithParameters and Start read this, so it must be built before either of
        /// them runs.
        /// </summary>
        [NonSerialized]
        private HelpDataModel _dataModel;

        /// <summary>
        /// The page last shown, or the one chosen by ConfigureWithParameters before Start; next and
        /// previous navigation start from it.
        /// </summary>
        [NonSerialized]
        private HelpPage _currentPage;

        void Awake()
        {
            _dataModel = new HelpDataModel(HelpDataFile.text);
        }

        // Use this for initialization
        void Start()
        {
            PopulateIndex(LandscapeIndexPanel.transform);

            if (_currentPage != null)
            {
                ShowPage(_currentPage);
            }
            else
            {
                ShowFirstPage();
            }
        }

        /// <summary>
        /// Builds the index only once, leaving a parent that already has children untouched. Each
        /// button opens the first page of its section.
        /// </summary>
        private void PopulateIndex(Transform indexParent)
        {
            if (indexParent.childCount == 0 && _dataModel != null && _dataModel.Sections != null)
            {
                foreach (HelpSection section in _dataModel.Sections)
                {
                    HelpIndexButton button = Instantiate(IndexButtonPrefab, indexParent);
                    button.gameObject.SetActive(true);
                    button.ConfigureWithSection(section, () =>
                    {
                        ShowPage(section.Pages.First());
                    });
                }
            }
        }

        /// <summary>
        /// Expects args[0] to be a section id and an optional args[1] to be a page id within that
        /// section; without a page id the section's first page is used. Values that are not
        /// strings, or are empty, are ignored. An unknown section or page is logged and leaves
        /// _currentPage unchanged. Example: ("gameplay", "explore") selects the explore page of the
        /// gameplay section.
        /// </summary>
        public override void ConfigureWithParameters(params object[] args)
        {
            this.NavigationBar.SetRightButtonVisible(false, null);

            if (args.Length > 0 && args[0] is string && !String.IsNullOrEmpty(args[0] as string))
            {
                string sectionID = (string) args[0];
                HelpSection section = _dataModel.Sections.FirstOrDefault(s => s.Identifier == sectionID);

                if (section != null)
                {
                    HelpPage page = section.Pages.FirstOrDefault();
                    string pageID = null;

                    // A page id that is given but not found sets page to null, so the first-page
                    // default is dropped and only an error is logged.
                    if (args.Length > 1 && args[1] is string && !String.IsNullOrEmpty(args[1] as string))
                    {
                        pageID = (string)args[1];
                        page = section.Pages.FirstOrDefault(p => p.Identifier == pageID);

                    }

                    if (page != null)
                    {
                        _currentPage = page;
                    }
                    else
                    {
                        Debug.LogError("Could not find page " + pageID);
                    }
                }
                else
                {
                    Debug.LogError("Could not find section " + sectionID);
                }
            }
        }

        /// <summary>
        /// Needs at least one section with at least one page, since First throws on an empty
        /// sequence.
        /// </summary>
        private void ShowFirstPage()
        {
            ShowPage(_dataModel.Sections.First().Pages.First());
        }

        /// <summary>
        /// Resource names follow help_&lt;section&gt;_&lt;page&gt;; for section gameplay and page
        /// turn1 this loads Help/help_gameplay_turn1.
        /// </summary>
        private void ShowPage(HelpPage page)
        {
            string fileName = "help_" + page.Section.Identifier + "_" + page.Identifier;

            Debug.Log("ShowPage: " + fileName);

            string resourcesFolderPath = "Help/";

            GameObject pageTemplate = Resources.Load(resourcesFolderPath + fileName) as GameObject;

            if (pageTemplate != null)
            {
                GameObject actualHelpPage = Instantiate(pageTemplate, PageParent.transform);

                actualHelpPage.SetActive(true);

                // replace text
                TMPro.TextMeshProUGUI[] texts = actualHelpPage.GetComponentsInChildren<TMPro.TextMeshProUGUI>();

                // Placeholders in every non-empty text are expanded by TextHelper.ReplaceTemplates
                // before the page is shown.
                foreach (TMPro.TextMeshProUGUI text in texts)
                {
                    if (!string.IsNullOrEmpty(text.text))
                    {
                        text.text = TextHelper.ReplaceTemplates(text.text, null);
                    }
                }

                // The current scroll content is destroyed and the new page takes its place, so
                // page instances do not pile up as the player navigates.
                if (ScrollView.content != null)
                {
                    Destroy(ScrollView.content.gameObject);
                }

                ScrollView.content = actualHelpPage.transform as RectTransform;
            }
            else
            {
                Debug.LogError("Could not load help page: " + resourcesFolderPath + fileName);
            }

            // Set even when loading failed, so next and previous still move on from the requested
            // page.
            _currentPage = page;
        }

        /// <summary>
        /// The order across pages and sections comes from the data model's FindNextPage; this
        /// method only shows the result.
        /// </summary>
        public void ShowNextPage()
        {
            HelpPage nextPage = _dataModel.FindNextPage(_currentPage);
            ShowPage(nextPage);
        }

        public void ShowPreviousPage()
        {
            HelpPage previousPage = _dataModel.FindPreviousPage(_currentPage);
            ShowPage(previousPage);
        }

        /// <summary>
        /// Stores tutorial settings in a new NewGameDataContainer and then pushes the Loading view.
        /// </summary>
        public void PlayTutorial()
        {
            AnalyticsHelper.LogTutorialStart();

            NewGameDataContainer gameData = NewGameDataContainer.CreateInstance(true, null);
            gameData.ConfigureWithTutorial();
            MenuController.PushViewController("Loading");
        }

        /// <summary>
        /// Maps a game state to a page of the gameplay section and opens help modally with that
        /// section and page; for example, EndOfTurn opens turn2. A state without a case is logged
        /// and passes null ids, which ConfigureWithParameters ignores, so the first page is shown.
        /// </summary>
        public static void ShowForGameState(StateType state)
        {
            string section = null;
            string page = null;

            switch (state)
            {
                case StateType.StartOfFloor:
                case StateType.None:
                case StateType.ChooseDungeonOption:
                case StateType.StartOfTurn:
                    section = "gameplay";
                    page = "turn1";
                    break;
                case StateType.EndOfTurn:
                    section = "gameplay";
                    page = "turn2";
                    break;
                case StateType.Explore:
                case StateType.OpenDoor:
                    section = "gameplay";
                    page = "explore";
                    break;
                case StateType.BeforeEncounter:
                    section = "gameplay";
                    page = "enter-a-room";
                    break;
                case StateType.Descend:
                    section = "gameplay";
                    page = "descending";
                    break;
                case StateType.StartOfEncounter:
                case StateType.ChoosePerilOption:
                case StateType.PerilPayment:
                case StateType.StartOfRound:
                    section = "gameplay";
                    page = "encounter-steps-1";
                    break;
                case StateType.GatherDice:
                    section = "gameplay";
                    page = "encounter-steps-2";
                    break;
                case StateType.ClaimLoot:
                case StateType.StartOfBoss:
				case StateType.StrikeTheBoss:
                case StateType.EndOfRound:
                    section = "gameplay";
                    page = "boss-fight";
                    break;
                case StateType.RollDice:
                case StateType.UseHeroicFeat:
                    section = "gameplay";
                    page = "encounter-steps-3";
                    break;
                case StateType.UseSkillsPlaceDice:
                    section = "gameplay";
                    page = "encounter-steps-4a";
                    break;
                case StateType.SufferConsequences:
					section = "gameplay";
                    page = "encounter-steps-5";
                    break;
                case StateType.EndOfEncounter:
                    section = "gameplay";
                    page = "encounter-steps-6";
                    break;
                default:
                    Debug.LogWarning("No help context specified for state: " + state);
                    break;
            }
		
            MenuController.PresentModalViewController("Help", null, section, page);	
        }
    }
}
