/*
 * The heroes' option to explore. Running it calls DeactivateAll and then queues the Explore state.
 * The response given to the constructor is passed unchanged to the base activation.
 */
using System;
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ExploreActivation : Activation
    {
        public ExploreActivation(GameController gameController, BaseController source, IEnumerable<HeroCardController> decisionMakers, Action<Activation> response)
            : base(gameController, source, decisionMakers, response)
        {

        }

        public override void DoActivation()
        {
            DeactivateAll();
            // Deactivation comes first. Exploring itself happens later, when the Explore state
            // runs, not inside this call.
            SetNextState(StateType.Explore);
        }

        public override string ToFriendlyString()
        {
            return "Search through the dungeon to discover new doorways to open.";
        }
    }
}
