/*
 * Gives a hero an encounter card's items by moving the card into that hero's item location. The
 * text lists every item on the card.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class GainItemAction : GameAction
	{
		public HeroCardController HeroCardGainingItem { get; private set; }
		public EncounterCardController EncounterCardWithItem { get; private set; }
		public IEnumerable<Item> ItemsBeingGained { get { return EncounterCardWithItem.Items; } }

		public GainItemAction(GameController gameController, Game game, BaseController source,
			HeroCardController heroGainingItem, EncounterCardController itemCard)
			:base(gameController, game, source)
		{
			HeroCardGainingItem = heroGainingItem;
			EncounterCardWithItem = itemCard;
		}

		public override void DoAction()
		{
			// Moving the card is the entire grant. ItemsBeingGained reads the same card, so it
			// reports what moved.
			MoveCard(EncounterCardWithItem, HeroCardGainingItem.ItemLocation);
		}

		public override string ToFriendlyString()
		{
			return HeroCardGainingItem.Title + " gains " + EncounterCardWithItem.Title + " as an item, gaining " + ItemsBeingGained.ToCommaList() + ".";
		}
	}
}
