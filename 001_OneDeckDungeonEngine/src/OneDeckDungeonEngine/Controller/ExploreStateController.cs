/*
 * State controller for the explore step. A fresh run calls Explore, while a run resumed from a
 * saved game skips it. Afterwards, Forest of Shadows mode moves to the resist-poison state and
 * every other game moves to end of turn.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ExploreStateController : StateController
    {
        public ExploreStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        public override void RunState(bool fromSavedGame)
        {
            if (!fromSavedGame)
            {
                Explore();
            }
        }

        public override StateController GetNextStateController()
        {
            if (IsForestOfShadowsMode)
            {
                return FindStateController(StateType.ResistPoison);
            }
            return FindStateController(StateType.EndOfTurn);
        }

        public override string ToFriendlyString()
        {
            return "The party explores the dungeon...";
        }
    }
}
