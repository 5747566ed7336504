/*
 * When the game leaves the use-skills-and-place-dice state, this counts the owner's dice showing
 * 1, halves that count and sets WaitingForHeroicDice to the result, capped at the storage maximum.
 */
using System;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class DivineBalanceHeroicFeatController : HeoricFeatStorageController
    {
        public DivineBalanceHeroicFeatController(GameController gameController, HeroicFeat heroicFeat)
            : base(gameController, heroicFeat)
        {
        }

        public override void AfterAction(GameAction action)
        {
            if (IsChangeStateAction(action, a => a.FromStateController != null && a.FromStateController.IsStateType(StateType.UseSkillsPlaceDice)))
            {
                int diceTimesTwo = OwnerHeroCardController.DicePool.FindDiceAtLocation(d => d.IsCurrentValue(1)).Count();
                // Integer division drops the remainder, so three 1s give one die and a single 1
                // gives none, which leaves WaitingForHeroicDice untouched.
                int numberOfDice = diceTimesTwo / 2;
                if (numberOfDice > 0)
                {
                    WaitingForHeroicDice = Math.Min(MaximumNumberOfStoredDice, numberOfDice);
                }
            }

            base.AfterAction(action);
        }
    }
}
