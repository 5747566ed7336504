/*
 * Builds the controller for a card by switching on its CardType and casting the card to the
 * matching model class with "as". That cast gives null when the card's runtime class does not fit
 * its CardType, and the null is passed on to the constructor. An unsupported type logs a warning
 * and returns null, so callers must handle null.
 */
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class CardControllerFactory
	{
		public static CardController CreateInstance(GameController gameController, Card card)
		{			
			CardController result = null;
			var cardType = card.CardType;

			switch (cardType)
			{
				case CardType.Hero:
					result = new HeroCardController(gameController, card as HeroCard);
					break;
				case CardType.Dungeon:
					result = new DungeonCardController(gameController, card as DungeonCard);
					break;
				case CardType.Encounter:
					result = new EncounterCardController(gameController, card as EncounterCard);
					break;
				case CardType.Stairs:
					result = new StairsCardController(gameController, card as StairsCard);
					break;
				case CardType.BasicSkill:
					result = new BasicSkillCardController(gameController, card as BasicSkillCard);
					break;
				case CardType.Level:
					result = new LevelController(gameController, card as Level);
					break;
				default:
					Log.Warning("CardControllerFactory.CreateInstance CardType not supported: " + cardType);
					break;
			}
			
			return result;
		}
	}
}
