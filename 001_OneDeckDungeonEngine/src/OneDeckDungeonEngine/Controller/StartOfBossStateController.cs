/*
 * At the start of a boss round this state returns every heroic die stored on any hero's heroic
 * feat to the general supply, then hands control to the start-of-round state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class StartOfBossStateController : StateController
    {
        #region Constructors
        public StartOfBossStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }
        #endregion Constructors

        public override void RunState(bool fromSavedGame)
        {
            List<Die> heroicFeatDice = HeroCardControllers.SelectMany(hcc => hcc.HeroicFeatController.Storage.Dice).ToList();
            if (heroicFeatDice.Count() > 0)
            {
                // Per the move reason, stored heroic feat dice cannot be used during a boss fight,
                // so they go back to the supply instead of staying in storage.
                MoveDice(heroicFeatDice, GeneralSupply, MoveDieReason.HeroicFeatDiceCannotBeUsedDuringBossFight, true);
            }
        }

        public override StateController GetNextStateController()
        {
            return FindStateController(StateType.StartOfRound);
        }

        public override string ToFriendlyString()
        {
            return "Any effects that occur at the beginning of a new boss round occur.";
        }
    }
}
