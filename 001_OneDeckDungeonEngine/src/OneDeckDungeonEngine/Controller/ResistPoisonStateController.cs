/*
 * State that moves the poison die into OnePlayerHero's dice pool and rolls it, passes the rolled
 * value to ResistPoison, and then returns the die out of the game. Resuming from a saved game does
 * not roll again. Afterwards a boss challenge goes to dice gathering and anything else to end of
 * turn, and general-supply dice still showing a value are reset on leaving.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class ResistPoisonStateController : StateController
	{
		public ResistPoisonStateController(GameController gameController, State state)
			: base(gameController, state)
		{
		}

		public override void RunState(bool fromSavedGame)
		{
			if (!fromSavedGame && MustResistPoison())
			{
				MoveDie(PoisonDie, OnePlayerHero.DicePool, MoveDieReason.ResistPoison);
				ActivateRollDice(PoisonDie.ToEnumerable(), RollDiceReason.ResistPoison, HeroCardControllers, AfterDieRollResponse, true);
			}
		}

		private void AfterDieRollResponse(Activation activation)
		{
			if (PoisonDie.HasCurrentValue)
			{
				// Resist Poison
				ResistPoison(PoisonDie.CurrentValue);
			}
			else
			{
				Log.Error("AfterDieRollResponse was called but PoisonDie does not have a value!");
			}
			
			MoveDie(PoisonDie, OutOfGame, MoveDieReason.ReturningToOutOfGame);
		}

		public override StateController GetNextStateController()
		{
		    if (IsCurrentChallengeBoss())
			{
				return FindStateController(StateType.GatherDice);
			}
			
			return FindStateController(StateType.EndOfTurn);
		}

		public override void LeaveState()
		{
			ResetDice(GeneralSupply.FindDiceAtLocation(d => d.HasCurrentValue));
		}

		public override string ToFriendlyString()
		{
			return "The party resists poison...";
		}
	}
}
