using Handelabra.OneDeckDungeon.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SpendTimeEffectController : EffectController
    {
        /// <summary>
        /// This is a one-shot amount set by the condition check. DoEffect clears it, so a direct
        /// call falls back to AmountOfTime.
        /// </summary>
        private int? _amountToSpendNow;

        public int AmountOfTime { get; private set; }

        public int? PerPoisonInParty
        {
            get
            {
                return Effect.EffectDefinition.PerPoisonInParty;
            }
        }

        public int? PerClosedDoor
        {
            get
            {
                return Effect.EffectDefinition.PerClosedDoor;
            }
        }

        public int? IfHeroesHavePoison
        {
            get
            {
                return Effect.EffectDefinition.IfHeroesHavePoison;
            }
        }

        public SpendTimeEffectController(GameController gameController, Effect effect, int amountOfTime, IEnumerable<Condition> conditions) : base(gameController, effect, conditions)
        {
            this.AmountOfTime = amountOfTime;
            // This registers for time-adjustment queries, so AskForAmountOfTimeAdjustments is
            // consulted.
            this.AddToAskList(AskType.AmountOfTimeAdjustments);
        }

        public override void DoEffect()
        {
            // Spend time now, either amount of time specified by the card, or a specific amount computed
            // from a card source.

            int amountOfTimeToSpend = AmountOfTime;
            if (_amountToSpendNow.HasValue)
            {
                amountOfTimeToSpend = _amountToSpendNow.Value;
            }

            // Multipliers apply after the base amount is chosen. An amount of 1 with 3 poison
            // tokens across the party gives 3. Zero poison or zero closed doors gives 0, and when
            // both are set the result is the product.
            amountOfTimeToSpend = GetMultipliedValue(amountOfTimeToSpend);

            SpendTime(amountOfTimeToSpend, SpendTimeReason.Effect);

            _amountToSpendNow = null;
        }

        public override void BeforeAction(GameAction gameAction)
        {
            CheckCondition(gameAction, ActionTiming.Before);
        }

        public override void AfterAction(GameAction gameAction)
        {
            CheckCondition(gameAction, ActionTiming.After);
        }

        private void CheckCondition(GameAction gameAction, ActionTiming timing)
        {
            // Condition-triggered spending happens only when AmountOfTime is positive.
            if (AmountOfTime > 0)
            {
                int? who = null;

                if (DoesGameActionMeetCondition(gameAction, timing, ref who))
                {
                    bool gameActionMeetsOtherConditions = true;

                    // Check other conditions (as source of time spend may be a condition not just the spending itself)
                    if (IfHeroesHavePoison.HasValue)
                    {
                        if (HeroCardControllers.Select(hcc => hcc.NumberOfPoisonTokens).Sum() < IfHeroesHavePoison.Value)
                        {
                            gameActionMeetsOtherConditions = false;
                        }
                    }

                    if (gameActionMeetsOtherConditions)
                    {
                        //set how much time should be spent now based off the amount of time spent on the aciton
                        if (who == null)
                        {
                            who = 1;
                        }
                        _amountToSpendNow = AmountOfTime * who.Value;

                        //do the spend time effect
                        DoEffect();
                    }
                }
            }
        }

        private int GetMultipliedValue(int originalValue)
        {
            int multipliedValue = originalValue;

            if (PerPoisonInParty.HasValue)
            {
                multipliedValue *= HeroCardControllers.Select(hcc => hcc.NumberOfPoisonTokens).Sum();
            }

            if (PerClosedDoor.HasValue)
            {
                // This differentiates between closed doors up to the number of open doors in door area.
                // There may be more closed doors than that while adding doors from rooms to the door area.
                multipliedValue *= GameController.NumberOfClosedDoorsInDoorArea;
            }

            return multipliedValue;
        }

        public override string ToString()
        {
            return string.Format("[SpendTimeEffectController: AmountOfTime={0}]", AmountOfTime);
        }

        #region Queries and Interrupts

        public override int? AskForAmountOfTimeAdjustments(int amountOfIncomingDamage, int amountOfIncomingTime, int amountOfIncomingPoison, int originalIncomingDamage, int originalIncomingTime, int originalIncomingPoison, ref bool isAssumption)
        {
            // AmountOfTime is returned only during a challenge whose condition is met; otherwise
            // the result is null.
            if (CurrentChallengeController != null) // This is the challenge case, replace whats there with X
            {
                if (IsConditionMet())
                {
                    return AmountOfTime;
                }
            }

            return null;
        }

        #endregion Queries and Interrupts
    }
}
