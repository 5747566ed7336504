/*
 * Spends time by moving the deck's top card to the discard pile once per unit, skipping the move
 * whenever the stairs card is visible. It then journals the spend and records how much time
 * remains. Any time beyond what remained becomes stairs tokens, placed one at a time in
 * AfterAction. The amount can be adjusted before the action runs and never drops below zero.
 */
using System;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class SpendTimeAction : GameAction
	{
        public int AmountOfTimeBeingSpent
        {
            get;
            private set;
        }

        /// <summary>
        /// The amount requested at construction. Later calls to AdjustTimeAmount leave it
        /// unchanged.
        /// </summary>
        public int OriginalAmountOfTimeBeingSpent
        {
            get;
            private set;
        }

        public SpendTimeReason SpendTimeReason
        {
            get;
            private set;
        }

        public bool IsSufferingConsequences
        {
            get
            {
                return this.SpendTimeReason == SpendTimeReason.SufferingConsequences;
            }
        }

        public bool IsPerilPayment
        {
            get
            {
                return this.SpendTimeReason == SpendTimeReason.PerilPayment;
            }
        }

        public bool IsFromEffect
        {
            get
            {
                return this.SpendTimeReason == SpendTimeReason.Effect;
            }
        }

        public int AmountOfStairsTokensBeingAdded
        {
            get;
            private set;
        }

        public int? TimeRemainingAfterAction
        {
            get;
            private set;
        }

        public SpendTimeAction(GameController gameController, Game game,
            BaseController source, int amountOfTime, SpendTimeReason reason)
            : base(gameController, game, source)
		{
            OriginalAmountOfTimeBeingSpent = amountOfTime;
            this.SpendTimeReason = reason;
            // The amount starts at 0, so this first adjustment sets it to the requested time,
            // clamped to 0, and works out the stairs tokens.
            AdjustTimeAmount(amountOfTime);
		}

		public override void DoAction()
		{
            for (int i = 0; i < AmountOfTimeBeingSpent; ++i)
            {
                // The visibility check runs on every unit. Once the stairs card shows, the
                // remaining units discard nothing, though they are still counted as spent.
                if (!IsStairsCardVisible)
                {
                    MoveCard(Deck.TopCard, Discard);
                }
            }
            Journal.RecordSpendTimeJournalEntry(Game, AmountOfTimeBeingSpent, SpendTimeReason);
            // Read after the discards, so it reflects the time left once the action is done.
            TimeRemainingAfterAction = GameController.TimeRemaining;        
		}

		public override string ToString()
		{
			return string.Format("[SpendTimeAction: Amount={0}, Reason={1}]", AmountOfTimeBeingSpent, SpendTimeReason);
		}

        public override string ToFriendlyString()
        {
            if (IsFromEffect)
            {
                if (AmountOfStairsTokensBeingAdded > 0)
                {
                    // Assumes Source converts to an effect whenever the reason is Effect.
                    return Source.ToEffect().Title + " causes " + AmountOfTimeBeingSpent + " time to be spent, which added " + AmountOfStairsTokensBeingAdded + " stairs tokens.";
                }
                else
                {
                    return Source.ToEffect().Title + " causes " + AmountOfTimeBeingSpent + " time to be spent.";
                }
            }
            else
            {
                if (AmountOfStairsTokensBeingAdded > 0)
                {
                    return "Spent " + AmountOfTimeBeingSpent + " time, which added " + AmountOfStairsTokensBeingAdded + " stairs tokens.";
                }
                else
                {
                    return "Spent " + AmountOfTimeBeingSpent + " time.";
                }
            }
        }

        public void AdjustTimeAmount(int adjustment)
        {
            // Example: an amount of 3 with adjustment -1 gives 2; with TimeRemaining 1, that gives
            // 1 stairs token. An adjustment of -5 gives 0 time and 0 tokens. Tokens are measured
            // against TimeRemaining at the moment of the adjustment.
            AmountOfTimeBeingSpent = Math.Max(0, AmountOfTimeBeingSpent+ adjustment);
            AmountOfStairsTokensBeingAdded = Math.Max(0, AmountOfTimeBeingSpent - GameController.TimeRemaining);
        }

        protected override void AfterAction()
        {
            for (int i = 0; i < AmountOfStairsTokensBeingAdded; ++i)
            {
                // Tokens are placed one per call, so AmountOfStairsTokensBeingAdded calls in all.
                PlaceStairsTokens(1);
            }
        }
	}
}
