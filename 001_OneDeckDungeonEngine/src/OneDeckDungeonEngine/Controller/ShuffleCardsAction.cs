/*
 * Shuffles the cards at one location with the game's random number generator, after mapping the
 * location controller to its model location. If no model location is found, nothing is shuffled,
 * though the description still names the controller's title.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ShuffleCardsAction : GameAction
    {
        public LocationController LocationWithCardsBeingShuffled { get; private set; }

        public ShuffleCardsAction(GameController gameController, Model.Game game, BaseController source, LocationController locationsCardsToShuffle)
            : base(gameController, game, source)
        {
            this.LocationWithCardsBeingShuffled = locationsCardsToShuffle;
        }

        public override void DoAction()
        {
            Model.Location locationWithCardsBeingShuffled = this.FindLocation(this.LocationWithCardsBeingShuffled);

            if (locationWithCardsBeingShuffled != null)
                locationWithCardsBeingShuffled.ShuffleCards(this.Game.RNG);
        }

        public override String ToFriendlyString()
        {
            return "Shuffled cards at location: " + this.LocationWithCardsBeingShuffled.Title + ".";
        }
    }
}
