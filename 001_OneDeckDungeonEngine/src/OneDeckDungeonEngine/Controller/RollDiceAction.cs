/*
 * A game action that rolls a fixed set of dice. A new roll is built from a source and a dice
 * sequence, and a replayed one is built from stored FlowInfo. DoAction records flow info, rolls
 * and journals each die, then notifies the source effect controller. The flow-info overload of
 * DoAction does nothing. The action reveals rolled values and always asks for a save afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class RollDiceAction : GameAction
	{
		#region Constructors

		public RollDiceAction(GameController gameController, Game game, BaseController source, IEnumerable<Die> diceToRoll)
            : base(gameController, game, source)
        {
            // ToList snapshots the dice, so later changes to the caller's sequence do not alter
            // which dice this action rolls or lists.
            DiceBeingRolled = diceToRoll.ToList();
        }
        
        public RollDiceAction(GameController gameController, Game game, FlowInfo flowInfo)
            : base(gameController, game, flowInfo)
        {
            DiceBeingRolled = flowInfo.Dice.ToList();
        }

        #endregion
        #region Properties

        public IEnumerable<Die> DiceBeingRolled { get; private set; }

		public override RevealInformationType? RevealInformationType => Engine.RevealInformationType.RolledDiceValues;

        #endregion
        #region Overrided Methods

        public override void DoAction()
		{
			// Flow info is recorded before rolling, which ties the roll to its source effect and
			// dice.
			FlowInfo = Game.AddRollDiceFlowInfo(SourceEffect, DiceBeingRolled);

			foreach (var die in DiceBeingRolled)
			{
				die.RollDie();

				// A die left without a value after rolling is not journaled; a warning is logged
				// for it instead.
				if (die.CurrentValue.HasValue) 
				{
					Journal.RecordRollDieJournalEntry(Game, die.OwnerHeroCard, die, die.CurrentValue.Value);
				}
				else
				{
					Log.Warning("Journal wanted to record a RollDieJournalEntry, but the CurrentValue of the Die was null!: " + die.ToFriendlyString());
				}
			}
			
			// The effect controller hears about the roll only after every die has rolled and been
			// journaled.
			if (SourceEffectController != null)
			{
				SourceEffectController.AfterRollDiceAction(this);
			}
		}

		public override void DoAction(FlowInfo flowInfo)
		{
		}

		public override string ToFriendlyString()
		{
			return "Rolled dice: " + DiceBeingRolled.Select(d => d.ToFriendlyString()).ToCommaList() + ".";
		}

		public override bool ShouldSaveAfterAction()
		{
			return true;
		}

		#endregion
	}
}
