/*
 * Running away from a room. It clears the game's current challenge and queues EndOfTurn.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class FleeAction : GameAction
    {
        public EncounterCardController RoomBeingFleed
        {
            get;
            private set;
        }

        public FleeAction(GameController gameController, Game game, BaseController source, EncounterCardController roomBeingFleed)
            : base(gameController, game, source)
        {
            // Kept on the action so its handlers and text can refer to the room. Clearing the
            // challenge in DoAction does not depend on it.
            RoomBeingFleed = roomBeingFleed;
        }

        public override void DoAction()
        {
            Game.SetCurrentChallenge(null);
            SetNextState(StateType.EndOfTurn);
        }

        public override string ToFriendlyString()
        {
            return "The party decides to run away, to live another day!";
        }
    }
}
