/*
 * Rolls the dice each hero has gathered, skipping any die that already has a value so it keeps
 * that value. The second hero is optional and is skipped when null. Each hero gets its own roll
 * activation. Play then moves to UseSkillsPlaceDice.
 */
using System.Linq;
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class RollDiceStateController : StateController
	{
        public RollDiceStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        public override void RunState(bool fromSavedGame)
		{
			// - first, roll dice in the heroes' DicePool's...
			ActivateRollDice(OnePlayerHero.DicePool.Dice.Where(d => !d.HasCurrentValue).ToList(), RollDiceReason.RollDiceState, OnePlayerHero);
			
			if (TwoPlayerHero != null)
			{
				ActivateRollDice(TwoPlayerHero.DicePool.Dice.Where(d => !d.HasCurrentValue).ToList(), RollDiceReason.RollDiceState, TwoPlayerHero);
			}
		}

		public override StateController GetNextStateController()
		{
			return FindStateController(StateType.UseSkillsPlaceDice);
		}

		public override string ToFriendlyString()
		{
			return "Heroes roll the dice they have gathered.";
		}
    }
}
