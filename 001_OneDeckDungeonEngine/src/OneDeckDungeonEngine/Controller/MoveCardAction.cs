/*
 * Moves a card between locations. The source location is recorded at construction; DoAction then
 * removes the card's model from the old location and adds it to the new one, at an optional index.
 * Moving the current encounter card first sends its challenge-box dice back to the general supply.
 * An encounter card going into a deck has its door closed. Flags report whether the move came from
 * spending time or from exploring, and a discarded encounter card whose door is still closed is
 * marked as revealing a discarded card.
 */
using System;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class MoveCardAction : GameAction
	{
        #region Properties

        public CardController CardBeingMoved
        {
            get;
            private set;
        }

        public LocationController ToLocationController
        {
            get;
            private set;
        }

        public LocationController FromLocationController
        {
            get;
            private set;
        }

        public bool IsSpendingTime
        {
            get
            {
                // Derived only from the type of the Source action, not from the locations
                // involved.
                return Source is SpendTimeAction;
            }
        }

        public bool IsExploring
        {
            get
            {
                return Source is ExploreAction;
            }
        }

        public int? Index
        {
            get;
            private set;
        }

        public override RevealInformationType? RevealInformationType
        {
            get
            {
                // Only encounter cards going to a discard location with their door still closed
                // report DiscardedCard. Open-door cards and every other move give null.
                if (ToLocationController.IsDiscard && CardBeingMoved.IsEncounter)
                {
                    if (!CardBeingMoved.ToEncounter().IsDoorOpen)
                    {
                        return Engine.RevealInformationType.DiscardedCard;
                    }
                }
                return null;
            }
        }

        #endregion

		public MoveCardAction(GameController gameController, Game game,
            BaseController source, CardController cardController, LocationController toLocationController, int? index = null)
			: base(gameController, game, source)
		{
			CardBeingMoved = cardController;
			ToLocationController = toLocationController;
            // Recorded at construction, not in DoAction. If the card moves somewhere else in
            // between, the removal still targets this recorded location.
            FromLocationController = cardController.OwnerLocationController;
            Index = index;
		}

		public override void DoAction()
		{
            Card cardBeingMoved = FindCard(CardBeingMoved);
            if (cardBeingMoved != null)
            {
                // A null source location skips removal, but the card is still added to the
                // destination. A model that can't be found is only logged and does not stop the
                // add.
                if (FromLocationController != null)
                {
                    Location fromLocation = FindLocation(FromLocationController);
                    if (fromLocation != null)
                    {
                        fromLocation.RemoveCard(cardBeingMoved);
                    }
                    else
                    {
                        Log.Warning("MoveCardAction could not find model FromLocationController: " + FromLocationController.Title);
                    }
                }

                if (ToLocationController != null)
                {
                    Location toLocation = FindLocation(ToLocationController);
                    if (toLocation != null)
                    {
                        // Dice are returned before the card is added, while it is still recognised
                        // as the current encounter card's controller.
                        if (cardBeingMoved.IsEncounter && CardBeingMoved == CurrentEncounterCardController)
                        {
                            ReturnAllDiceInChallengeBoxesToGeneralSupply();
                        }
                        if (toLocation.IsDeck && cardBeingMoved.IsEncounter)
                        {
                            // Putting an encounter card back into a deck resets its door to
                            // closed, so it counts as unrevealed again.
                            cardBeingMoved.ToEncounter().SetDoorOpen(false);
                        }
                        // A null Index leaves the position to AddCard.
                        toLocation.AddCard(cardBeingMoved, false, Index);
                    }
                    else
                    {
                        Log.Warning("MoveCardAction could not find model ToLocationController: " + ToLocationController.Title);
                    }
                }
            }
		}

		public override string ToString()
		{
           

			string fromLocation = FromLocationController == null ? "null" : FromLocationController.Title;
			string toLocation = ToLocationController == null ? "null" : ToLocationController.Title;
			return string.Format("[MoveCardAction: Card={0}, To={1}, From={2}]", CardBeingMoved.Identifier, toLocation, fromLocation);
		}

        public override string ToFriendlyString()
        {
            string toLocationTitle;
            // A null title becomes an empty string, so the text still reads "to ."
            toLocationTitle = ToLocationController.Title ?? "";
            return "Moved card " + CardBeingMoved.Title + " to " + toLocationTitle + ".";
        }
	}
}
