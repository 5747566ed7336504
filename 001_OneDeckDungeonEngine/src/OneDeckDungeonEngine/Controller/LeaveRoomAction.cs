/*
 * Clears the game's current challenge when the party leaves a room. The room being left is stored
 * for readers of the action but plays no part in DoAction.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class LeaveRoomAction : GameAction
    {
        public EncounterCardController RoomBeingLeft { get; private set; }

        public LeaveRoomAction(GameController gameController, Model.Game game, BaseController source, EncounterCardController roomBeingLeft)
            : base(gameController, game, source)
        {
            this.RoomBeingLeft = roomBeingLeft;
        }

        public override void DoAction()
        {
            this.Game.SetCurrentChallenge(null);
        }

        public override String ToFriendlyString()
        {
            return "The party leaves the room.";
        }
    }
}
