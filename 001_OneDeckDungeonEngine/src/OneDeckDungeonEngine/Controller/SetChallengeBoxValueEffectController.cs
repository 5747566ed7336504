/*
 * Keeps dynamic challenge box values tied to game progress, in one of two modes. In DamageDiceBox
 * mode it runs after a door opens or an encounter card leaves a door area, and sets each dynamic
 * box on the owning encounter's challenge to four per open door in the door area. In DamageOnBoss
 * mode it runs before the change to StartOfBoss and after each strike on the boss, and sets the
 * boss's dynamic boxes to four per boss wound. In both modes MinimumValue acts as a floor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SetChallengeBoxValueEffectController : EffectController
    {
        public SetChallengeBoxValueType SetChallengeBoxValueType { get; private set; }
        public int? MinimumValue { get; private set; }

        public SetChallengeBoxValueEffectController(GameController gameController, Effect effect, SetChallengeBoxValueType type, int? minimumValue)
            : base(gameController, effect, null)
        {
            this.SetChallengeBoxValueType = type;
            this.MinimumValue = minimumValue;
            // Lets DamageDiceBox mode watch actions while inactive, but only while its owner
            // encounter card exists and has its door open. DamageOnBoss mode always gets false.
            this.WatchActionsEvenWhenNotActive = () => this.OwnerEncounterCardController != null && this.SetChallengeBoxValueType == Engine.SetChallengeBoxValueType.DamageDiceBox && this.OwnerEncounterCardController.IsDoorOpen;
        }

        public override void BeforeAction(GameAction action)
        {
            if (this.SetChallengeBoxValueType == SetChallengeBoxValueType.DamageOnBoss)
            {
                // Setting the values before the change to StartOfBoss means the boss boxes hold a
                // value when that state begins. Later strikes recompute them in AfterAction.
                if (IsChangeStateAction(action, step => step.ToStateController.IsStateType(StateType.StartOfBoss)))
                {
                    DoEffect();
                }
            }
        }

        public override void AfterAction(GameAction action)
        {
            if (this.SetChallengeBoxValueType == SetChallengeBoxValueType.DamageDiceBox)
            {
                // Either event triggers a recompute from the current count of open doors in the
                // door area.
                if (IsOpenDoorAction(action) || IsMoveCardAction(action, a => a.CardBeingMoved.IsEncounter && a.FromLocationController.IsNotNullAnd(l => l.IsDoorArea)))
                {
                    DoEffect();
                }
            }
            else if (this.SetChallengeBoxValueType == SetChallengeBoxValueType.DamageOnBoss)
            {
                if (IsStrikingBoss(action))
                {
                    DoEffect();
                }
            }
        }

        public override void DoEffect()
        {
            IEnumerable<ChallengeBoxController> challengeBoxes = null;
            if (this.SetChallengeBoxValueType == SetChallengeBoxValueType.DamageDiceBox)
            {
                challengeBoxes = OwnerEncounterCardController.ChallengeController.ChallengeBoxControllers.Where(cbc => cbc.HasDynamicBoxValue);
            }
            else if (this.SetChallengeBoxValueType == SetChallengeBoxValueType.DamageOnBoss)
            {
                challengeBoxes = OwnerBossController.ChallengeBoxControllers.Where(cbc => cbc.HasDynamicBoxValue);
            }

            if (challengeBoxes != null && challengeBoxes.Count() > 0)
            {
                foreach(ChallengeBoxController cbc in challengeBoxes)
                {
                    // With no MinimumValue, the floor is 0.
                    int val = MinimumValue.HasValue ? MinimumValue.Value : 0;
                    if (this.SetChallengeBoxValueType == SetChallengeBoxValueType.DamageDiceBox)
                    {
                        // With 2 open doors and a minimum of 10, max(10, 8) gives 10. With 3
                        // doors, max(10, 12) gives 12.
                        int newValue = Math.Max(val, NumberOfOpenDoorsInDoorArea * 4);
                        SetChallengeBoxValue(cbc, newValue);
                    }
                    else if (this.SetChallengeBoxValueType == SetChallengeBoxValueType.DamageOnBoss)
                    {
                        // Wounds are read from the dungeon card's boss controller, while the boxes
                        // come from OwnerBossController. A boss with 3 wounds and no minimum gets
                        // max(0, 12) = 12.
                        int newValue = Math.Max(val, 4 * this.DungeonCardController.BossController.Wounds);
                        SetChallengeBoxValue(cbc, newValue);
                    }
                }
            }
            else
            {
                Log.Warning("SetChallengeBoxValueEffectController could not find any Challenge Boxes with a dynamic box value to set.");
            }
        }

    }
}
