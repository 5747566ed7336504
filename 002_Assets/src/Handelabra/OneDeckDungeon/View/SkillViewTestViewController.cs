/*
 * A test scene component that fills a grid layout with skill views for inspection, each view
 * configured from a controller in a freshly built game. Start chooses between skills and heroic
 * feats and between large and small prefabs from two flags. Populate or PopulateFeats then clears
 * the grid, sets its cell size and builds one or more Game and GameController pairs. CreateView
 * makes each view as a child of the grid. Populate keeps one set of identifiers across its loops,
 * so most skills and potions seen more than once get a single view.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
	public class SkillViewTestViewController: MonoBehaviour
	{
		public GridLayoutGroup Grid;
		/// <summary>
		/// Each prefab is paired with the size field after it; Start passes a pair on together, and
		/// the size becomes the grid's cell size.
		/// </summary>
		public SkillView LargePrefab;
		public Vector2 LargeSize;
		public SkillView SmallPrefab;
		public Vector2 SmallSize;
		public SkillView LargeFeatPrefab;
		public Vector2 LargeFeatSize;
		public SkillView SmallFeatPrefab;
		public Vector2 SmallFeatSize;

		/// <summary>
		/// ShowHeroicFeats outranks ShowLargeSize: when it is set only feats are shown, and
		/// ShowLargeSize just picks the feat prefab and size.
		/// </summary>
		public bool ShowHeroicFeats;
		public bool ShowLargeSize;

		public DeckType DeckType;

		// Use this for initialization
		void Start()
		{
			if (ShowHeroicFeats)
			{
				if (ShowLargeSize)
				{
					this.PopulateFeats(LargeFeatPrefab, LargeFeatSize);
				}
				else
				{
					this.PopulateFeats(SmallFeatPrefab, SmallFeatSize);
				}
			}
			else if (ShowLargeSize)
			{
				this.Populate(LargePrefab, LargeSize);
			}
			else
			{
				this.Populate(SmallPrefab, SmallSize);
			}
		}
	
		// Update is called once per frame
		void Update()
		{
	
		}

		private void Populate(SkillView prefab, Vector2 size)
		{
			// Clearing first means a later call replaces the grid's views instead of adding to
			// them.
			Grid.transform.DestroyAllChildren();
			Grid.cellSize = size;

			List<string> heroIdentifiers = new List<string>{
				"Mage"
			};
			// BaseGame gives "Healing" and any other deck type gives "Cure", and the same DeckType
			// is passed as the game's deck list.
			string deckIdentifier = (DeckType == DeckType.BaseGame) ? "Healing" : "Cure";

			// Create a View for every skill in the core game.
			var game = new Game("DragonsCave", heroIdentifiers, new List<string>{deckIdentifier}, null, Difficulty.Veteran, null, new List<DeckType>{DeckType});
			var controller = new GameController(game);

			// Identifiers that already have a view; the skill, potion and talent loops skip any
			// identifier found here.
			var identifiers = new HashSet<string>();
			foreach (var item in controller.SkillControllers.OrderBy(s => s.Identifier))
			{
				if (!identifiers.Contains(item.Identifier))
				{
					identifiers.Add(item.Identifier);
					var view = this.CreateView(prefab);
					view.Configure(item);
					view.name = item.Identifier;
				}
			}
			// Potions from encounter cards with a potion reward are joined with the initial
			// potions and sorted, so a potion offered in both places, or sharing a skill's
			// identifier, gets one view.
			foreach (var item in controller.EncounterCardControllers.Where(e => e.HasPotionReward).Select(e => e.PotionController).Concat(controller.InitialPotionControllers).OrderBy(p => p.Identifier))
			{
				if (!identifiers.Contains(item.Identifier))
				{
					identifiers.Add(item.Identifier);
					var view = this.CreateView(prefab);
					view.Configure(item);
					view.name = item.Identifier;
				}
			}

			// Create a view for each innate skill of each hero to ensure that they're all present in their various forms.
			foreach (string identifier in Constants.CanonicalHeroIdentifiers)
			{
				// A one-hero game per canonical hero shows that hero's innate skill in its solo
				// form.
				game = new Game("DragonsCave", new List<string>{identifier}, GameConstants.CoreGamePotions);
				controller = new GameController(game);
				var view = this.CreateView(prefab);
				var innateController = controller.HeroCardControllers.First().InnateSkillController;
				view.Configure(innateController);
				view.name = innateController.Identifier;

				// These innate loops don't check the set, but recording the identifier makes the
				// talent loop skip it.
				identifiers.Add(innateController.Identifier);
			}
			foreach (string identifier in Constants.CanonicalHeroIdentifiers)
			{
				// The partner is Archer, or Mage when the hero is Archer, so the two heroes always
				// differ.
				string hero2 = "Archer";
				if (identifier == "Archer")
				{
					hero2 = "Mage";
				}
				game = new Game("DragonsCave", new List<string>{ identifier, hero2 }, GameConstants.CoreGamePotions);
				controller = new GameController(game);
				var view = this.CreateView(prefab);
				var innateController = controller.HeroCardControllers.First().InnateSkillController;
				view.Configure(innateController);
				view.name = innateController.Identifier;

				identifiers.Add(innateController.Identifier);
			}

			// The one checklist is shared by reference through deckChecklists, so each change to
			// allChosen reaches every game built from that dictionary.
			Checklist allChosen = new Checklist();
			var deckChecklists = new Dictionary<string, Checklist>{{"Archer", allChosen}};
			bool neverTalent = true;
			// All talents of each focus are checked as the loop reaches it; neverTalent is true
			// only for the first focus, so games are built only from the second focus on.
			foreach (var fc in allChosen.Focuses)
			{
				foreach (var t in fc.Talents)
				{
					// The talent's count of unchecked boxes is passed as the number to check.
					allChosen.CheckCheckboxes(t, CheckboxColor.Red, t.NumberOfUncheckedCheckboxes);
				}
				if (!neverTalent)
				{
					allChosen.SetChosenFocus(fc.Identifier);
					game = new Game("DragonsCave", new List<string>{"Archer"}, GameConstants.CoreGamePotions, null, Difficulty.Veteran, deckChecklists);
					controller = new GameController(game);
					foreach (var talentController in controller.HeroCardControllers.First().TalentSkillControllers)
					{
						if (!identifiers.Contains(talentController.Identifier))
						{
							var view = this.CreateView(prefab);
							view.Configure(talentController);
							view.name = talentController.Identifier;
							identifiers.Add(talentController.Identifier);
						}
					}
				}
				neverTalent = false;
			}
			// Each basic skill definition is chosen in turn on the same checklist, and a fresh
			// Archer game reflects that choice in its basic skill controller.
			foreach (var bc in allChosen.BasicSkillCardDefinitions)
			{
				allChosen.SetChosenBasicSkill(bc.Identifier);
				game = new Game("DragonsCave", new List<string>{"Archer"}, GameConstants.CoreGamePotions, null, Difficulty.Veteran, deckChecklists);
				controller = new GameController(game);
				var view = this.CreateView(prefab);
				var basicController = controller.HeroCardControllers.First().BasicSkillController;
				view.Configure(basicController);
				view.name = basicController.Identifier;
				identifiers.Add(basicController.Identifier);
			}
		}

		/// <summary>
		/// Unlike Populate, no identifier set is kept; every canonical hero yields exactly one feat
		/// view.
		/// </summary>
		private void PopulateFeats(SkillView prefab, Vector2 size)
		{
			Grid.transform.DestroyAllChildren();
			Grid.cellSize = size;

			// Create a View for the Heroic Feat of every hero.
			foreach (var identifier in Constants.CanonicalHeroIdentifiers)
			{
				var game = new Game("DragonsCave", new List<string>{identifier}, GameConstants.CoreGamePotions);
				var controller = new GameController(game);
				var view = this.CreateView(prefab);
				var featController = controller.HeroCardControllers.First().HeroicFeatController;
				view.Configure(featController);
				view.name = featController.Identifier;
			}
		}

		private SkillView CreateView(SkillView prefab)
		{
			SkillView skillView = Instantiate(prefab, Grid.transform);
			// Activating the instance lets an inactive prefab still produce a visible view.
			skillView.gameObject.SetActive(true);
			return skillView;
		}
	}
}
