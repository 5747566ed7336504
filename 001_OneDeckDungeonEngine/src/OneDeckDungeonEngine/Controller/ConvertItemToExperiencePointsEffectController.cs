/*
 * Turns encounter cards held in hero item locations into experience points. After a change-state
 * action, if the current state is the start of an encounter, DoEffect gathers those cards and
 * hands them to the inherited conversion routine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ConvertItemToExperiencePointsEffectController : EffectController
    {
        public ConvertItemToExperiencePointsEffectController(GameController gameController, Effect effect) : base(gameController, effect, null)
        {
        }

        public override void AfterAction(GameAction action)
        {
            if (IsChangeStateAction(action) && IsCurrentState(StateType.StartOfEncounter))
            {
                DoEffect();
            }
        }

        public override void DoEffect()
        {
            // Collects the encounter cards from each hero's item location. The query is deferred,
            // so Count() and the conversion call each enumerate it again.
            IEnumerable<EncounterCardController> promptTreasure = HeroCardControllers.SelectMany(hcc => hcc.ItemLocation.CardControllers).Where(cc => cc.IsEncounter).Select(cc => cc.ToEncounter());
            // When no hero holds such a card, the conversion is skipped.
            if (promptTreasure.Count() > 0)
            {
                ConvertItemToExperiencePoints(promptTreasure);
            }
        }
    }
}
