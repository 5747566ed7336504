/*
 * A heroic feat that keeps heroic dice in its own Storage and, when activated, rolls them into the
 * hero's dice pool. A solo hero may store two dice; otherwise the limit is one. An optional
 * pending count, WaitingForHeroicDice, makes it collect heroic dice during ClaimLoot: on entering
 * that state it pulls what the general supply holds, and while the state lasts it catches heroic
 * dice moved back to the supply. Entering EndOfEncounter drops any count still pending.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine
{
    public class HeoricFeatStorageController : HeroicFeatController
    {
        public override int MaximumNumberOfStoredDice => NumberOfHeroes == 1 ? 2 : 1;

        public int? WaitingForHeroicDice { get => GetPropertyInt("WaitingForHeroicDice"); set => SetPropertyInt("WaitingForHeroicDice", value); }

        public HeoricFeatStorageController(GameController gameController, HeroicFeat feat) : base(gameController, feat)
        {
            StartWatchingActions();
        }

        public override bool CanBeActivatedNow()
        {
            return NumberOfStoredDice > 0;
        }

        public override void DoEffect()
        {
            RollStoredDice();
        }

        #region Convenience Methods

        /// <summary>
        /// Calls StoreHeroicDie numberOfDice times; calls made once storage is full do nothing.
        /// </summary>
        protected void StoreHeroicDice(int numberOfDice)
        {
            for (int i = 0; i < numberOfDice; i++)
            {
                StoreHeroicDie();
            }
        }

        /// <summary>
        /// Returns null without moving anything if storage is full or the general supply has no
        /// heroic die; otherwise it moves the first heroic die found.
        /// </summary>
        protected Die StoreHeroicDie()
        {
            if (NumberOfStoredDice < MaximumNumberOfStoredDice)
            {
                Die heroicDie = GeneralSupply.FindHeroicDice().FirstOrDefault();
                if (heroicDie != null)
                {
                    MoveDie(heroicDie, Storage, MoveDieReason.StoringHeroicDie);
                    return heroicDie;
                }
            }
            return null;
        }

        protected void RollStoredDice()
        {
            Action<IEnumerable<Die>> rollDice = (d) => MoveAndRollDice(d, RollDiceReason.HeroicFeat, HeroCardController.DicePool, HeroCardController);

            // Copied to a list before any die leaves storage, so the single-die roll and the
            // initial selection both work from a fixed snapshot.
            var storageList = Storage.Dice.ToList();

            if (NumberOfStoredDice == 1)
            {
                rollDice(storageList);
            }
            else if (NumberOfStoredDice > 1)
            {
                // With two or more stored dice the hero chooses which ones to roll; the callback
                // moves and rolls only the selected dice.
                ActivateSelectDice(Storage.Dice, new Quantity(NumberType.Any, 1), a => rollDice(a.SelectedDice.ToList()), new HeroCardController[]{ HeroCardController }, SelectDiceReason.HeroicFeatDiceToRoll, true, storageList);
            }
            else
            {
                Log.Warning("HeroicFeatController.RollStoredDice() was called but there are no Stored Dice to roll!");
            }
        }
        #endregion

        public override void BeforeAction(GameAction action)
        {
            if (WaitingForHeroicDice != null && IsCurrentState(StateType.ClaimLoot))
            {
                if (WaitingForHeroicDice > 0)
                {
                    if (IsMoveDieAction(action, (a) => a.ToLocationController.IsGeneralSupply && a.DieBeingMoved.IsHeroic()))
                    {
                        action.AddResponse(GainHeroicDieResponse);
                    }
                }
            }
        }

        public override void AfterAction(GameAction action)
        {
            if (WaitingForHeroicDice != null)
            {
                if (IsChangeStateAction(action, a => a.ToStateController.IsStateType(StateType.ClaimLoot)))
                {
                    // Example: a count of 2 with one heroic die in the supply stores that die and
                    // leaves 1 pending for BeforeAction to catch. If storage is already full, the
                    // die stays in the supply but the count still drops, so the loop ends.
                    while (WaitingForHeroicDice != null && WaitingForHeroicDice > 0 && GeneralSupply.FindHeroicDice().Count() > 0)
                    {
                        StoreHeroicDice(1);
                        // Steps down 2 → 1 → null, so the count never rests at zero.
                        WaitingForHeroicDice = WaitingForHeroicDice <= 1 ? (int?)null : WaitingForHeroicDice - 1;
                    }
                }

                if (WaitingForHeroicDice != null && IsChangeStateAction(action, a => a.ToStateController.IsStateType(StateType.EndOfEncounter)))
                {
                    WaitingForHeroicDice = null;
                }
            }
        }

        private void GainHeroicDieResponse(GameAction gameAction)
        {
            if (NumberOfStoredDice < MaximumNumberOfStoredDice)
            {
                var moveDieAction = gameAction as MoveDieAction;
                MoveDie(moveDieAction.DieBeingMoved, Storage, MoveDieReason.StoringHeroicDie);
            }
            // The count drops whether or not the die was stored, and a count of 1 becomes null.
            WaitingForHeroicDice = WaitingForHeroicDice == 1 ? (int?)null : WaitingForHeroicDice - 1;
        }
    }
}
