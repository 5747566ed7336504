/*
 * Fills a card grid with sample cards of one type by building throwaway games and taking their
 * card controllers. Heroes and dungeons each get one game per playable identifier. Encounters come
 * from a single game built with the assigned deck types. Any other type shows the level cards, the
 * base checklist's basic skills and the stairs card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
	public class PopulateGridButton : MonoBehaviour
	{
		public CardType CardType;
		public CardGrid CardGrid;

		[NonSerialized] public DeckType[] DeckTypes;

		/// <summary>
		/// Players per sample game; a value above 1 adds a second hero in hero games and Mage in
		/// the default case.
		/// </summary>
		public int NumPlayers = 1;

		public void Clicked()
		{
			IEnumerable<CardController> cardControllers;
			var viewType = CardViewFactory.CardViewType.FullCardFront;
			bool showEncounter = false;

			switch (CardType)
			{
				case CardType.Hero:
					var heroControllers = new List<CardController>();
					var heroIdentifiers = DLCHelper.AllPlayableHeroIdentifiers;
					foreach (var hero in heroIdentifiers)
					{
						var heroList = new List<string> {hero};

						if (NumPlayers > 1)
						{
							// The partner is the first other playable hero, and only the first
							// hero's controller is kept; First throws if no other hero exists.
							heroList.Add(heroIdentifiers.First(h => h != hero));
						}

						var game = new Game("DragonsCave", heroList, GameConstants.CoreGamePotions);
						var gameController = new GameController(game);
						heroControllers.Add(gameController.HeroCardControllers.First());
					}

					cardControllers = heroControllers;
					break;
				case CardType.Dungeon:
					var dungeonControllers = new List<CardController>();
					var dungeonIdentifiers = DLCHelper.AllPlayableDungeonIdentifiers;
					foreach (var dungeonIdentifier in dungeonIdentifiers)
					{

						// A single fixed hero is enough here, since only the dungeon card
						// controller is kept.
						var game = new Game(dungeonIdentifier, new[] { "Archer" }, GameConstants.CoreGamePotions);
						var gameController = new GameController(game);
						dungeonControllers.Add(gameController.DungeonCardController);
					}

					cardControllers = dungeonControllers;
					showEncounter = true;
					break;
				case CardType.Encounter:
					// DeckTypes is not serialized, so it must be set in code before clicking, or
					// it is passed to the game as null.
					var game2 = new Game(
							"DragonsCave", 
							new [] { "Archer" }, 
							GameConstants.CoreGamePotions, 
							deckTypes: DeckTypes);
					var gameController2 = new GameController(game2);
					cardControllers = gameController2.EncounterCardControllers.Cast<CardController>();
					showEncounter = true;
					break;
				default:
					var heroes = NumPlayers == 1
						? new[] {"Archer"}
						: new[] {"Archer", "Mage"};

					var game3 = new Game("DragonsCave", heroes, GameConstants.CoreGamePotions);
					var controller = new GameController(game3);
					var controllerList = new List<CardController>();
					controllerList.AddRange(controller.LevelControllers.Cast<CardController>());

					// also grab all the basic skills and add them
					var checklistDefinition = DefinitionCache.GetChecklistDefinition("BaseGameChecklist");
					// Basic skills come from the base checklist definition, and each is wrapped in
					// a controller bound to this game's controller.
					foreach (var basicSkillCardDefinition in checklistDefinition.BasicSkillCardDefinitions)
					{
						var skillCard = new BasicSkillCard(basicSkillCardDefinition);
						var skillCardController = new BasicSkillCardController(controller, skillCard);

						controllerList.Add(skillCardController);
					}

					controllerList.Add(controller.StairsCardController);

					cardControllers = controllerList;
					break;
			}

			// Every case shows full card fronts; showEncounter is set only for dungeons and
			// encounters.
			CardGrid.ShowCards(cardControllers, viewType, showEncounter);
		}
	}
}
