/*
 * A pass-through state: running it does nothing, and it always hands control to the
 * start-of-encounter state. Conditions of type BeforeEncounter fire after a state change into this
 * state.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class BeforeEncounterStateController : StateController
    {
        public BeforeEncounterStateController(GameController gameController, State state) : base(gameController, state)
        {
        }

        public override void RunState(bool fromSavedGame)
        {
        }

        public override StateController GetNextStateController()
        {
            return FindStateController(StateType.StartOfEncounter);
        }

        public override string ToFriendlyString()
        {
            return "Any \"before an encounter\" effects occur now.";
        }
    }
}
