/*
 * Identifies a potion by moving its encounter card to the shared identified-potions location, and
 * grants one potion token.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class IdentifyPotionAction : GameAction
	{
		public EncounterCardController EncounterCardWithPotion { get; private set; }
		public PotionController PotionBeingIdentified { get { return EncounterCardWithPotion.PotionController; } }

		public IdentifyPotionAction(GameController gameController, Game game, BaseController source,
			EncounterCardController potionCard)
			:base(gameController, game, source)
		{
			EncounterCardWithPotion = potionCard;
		}

		public override void DoAction()
		{
			MoveCard(EncounterCardWithPotion, GameController.IdentifiedPotionsLocation);
			// Each identification adds exactly one potion token, with no specific hero passed.
			AdjustPotionTokens(1, null);
		}

		public override string ToFriendlyString()
		{
			return "The party identified a new potion: \"" + PotionBeingIdentified.Title + "\"!";
		}
	}
}
