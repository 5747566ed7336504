/*
 * Heroic feat that shields its owner from wounds and ends the game on any damage that gets
 * through. Each turn or round it can prevent up to 3 wounds for a lone hero or 2 otherwise,
 * counted from its own prevent-wounds journal entries. Outside a boss challenge every prevented
 * wound costs one time. It cannot be activated by hand; it works from BeforeAction, and it also
 * answers the damage and time adjustment queries so forecasts include the prevention.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;


namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class WhimsicalityHeroicFeatController : HeroicFeatController
    {
        /// <summary>
        /// Stays active during the boss fight, where prevention costs no time.
        /// </summary>
        public override bool IsUsableInBossFight
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Cap per turn or round: 3 with one hero, 2 with any other count.
        /// </summary>
        public int AmountOfWoundsToPrevent
        {
            get
            {
                if (NumberOfHeroes == 1)
                {
                    return 3;
                }
                return 2;
            }
        }

        /// <summary>
        /// Low priority in effect ordering.
        /// </summary>
        public override EffectPriority EffectPriority
        {
            get
            {
                return EffectPriority.Low;
            }
        }

        public WhimsicalityHeroicFeatController(GameController gameController, HeroicFeat heroicFeat) : base(gameController, heroicFeat)
        {
            StartWatchingActions();
            AddToAskList(AskType.AmountOfDamageAdjustments);
            AddToAskList(AskType.AmountOfTimeAdjustments);
        }

        /// <summary>
        /// Never offered as an activation; everything happens automatically in BeforeAction.
        /// </summary>
        public override bool CanBeActivatedNow()
        {
            return false;
        }

        public override void BeforeAction(GameAction action)
        {
            if (IsTakeDamageAction(action, (TakeDamageAction a) => a.HeroTakingDamage == OwnerHeroCardController))
            {
                TakeDamageAction takeDamageAction = action as TakeDamageAction;
                // Wounds already prevented this turn or round reduce what is left of the cap.
                int amountOfDamagePreventedThisTurnOrRound = GetAmountOfDamagePreventedThisTurnOrRound();
                if (amountOfDamagePreventedThisTurnOrRound < AmountOfWoundsToPrevent)
                {
                    int amountToSpend = AmountOfWoundsToPrevent - amountOfDamagePreventedThisTurnOrRound;
                    // Example with two heroes: cap 2, 1 already prevented, 3 incoming gives
                    // amountToSpend 1, so 1 wound is prevented.
                    int numberOfWoundsToPrevent = Math.Min(takeDamageAction.AmountOfDamage, amountToSpend);
                    PreventWounds(takeDamageAction, numberOfWoundsToPrevent);
                    if (!IsCurrentChallengeBoss())
                    {
                        // One time per wound prevented, skipped during a boss challenge.
                        SpendTime(numberOfWoundsToPrevent, SpendTimeReason.Effect, null);
                    }
                }
                // Checked after prevention, so any damage still on the action means defeat, even
                // when the cap was already used up.
                if (takeDamageAction.AmountOfDamage > 0)
                {
                    GameOver(EndingResult.LoseHeroesDefeated);
                }
            }
        }

        public int GetAmountOfDamagePreventedThisTurnOrRound()
        {
            // Sums wounds prevented in journal entries whose source is this feat's model during
            // the current turn or round.
            return (from e in GameController.FindJournalEntriesThisTurnOrRound((PreventWoundsJournalEntry e) => e.Source == BaseModel)
                    select e.NumberOfWoundsPrevented).Sum();
        }

        public override int? AskForAmountOfDamageAdjustments(int amountOfIncomingDamage, int amountOfIncomingTime, int amountOfIncomingPoison, int originalIncomingDamage, int originalIncomingTime, int originalIncomingPoison, ref bool isAssumption)
        {
            int amountOfDamagePreventedThisTurnOrRound = GetAmountOfDamagePreventedThisTurnOrRound();
            // Remaining cap, never below zero.
            int val = Math.Max(0, AmountOfWoundsToPrevent - amountOfDamagePreventedThisTurnOrRound);
            if (NumberOfHeroes == 2 && GameController.ShouldSplitDamageEqually())
            {
                // With two heroes splitting damage equally the owner's share is half, rounded up:
                // 5 incoming counts as 3.
                amountOfIncomingDamage = (amountOfIncomingDamage + 1) / 2;
            }
            // Negative because it is a reduction: with 2 left and 3 incoming the answer is -2.
            return -Math.Min(amountOfIncomingDamage, val);
        }

        public override int? AskForAmountOfTimeAdjustments(int amountOfIncomingDamage, int amountOfIncomingTime, int amountOfIncomingPoison, int originalIncomingDamage, int originalIncomingTime, int originalIncomingPoison, ref bool isAssumption)
        {
            if (!IsCurrentChallengeBoss())
            {
                int? val = AskForAmountOfDamageAdjustments(amountOfIncomingDamage, amountOfIncomingTime, amountOfIncomingPoison, originalIncomingDamage, originalIncomingTime, originalIncomingPoison, ref isAssumption);
                if (!val.HasValue)
                {
                    return null;
                }
                // The damage reduction is negated into added time, one per wound: -2 damage
                // becomes +2 time; bosses return null.
                return -val.GetValueOrDefault();
            }
            return null;
        }
    }
}
