using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class ExileDiceEffectController : EffectController
	{
		public Quantity QuantityOfDice { get; private set; }
		public IEnumerable<DieType> DieTypes { get; private set; }
		public ExileDiceEffectController(GameController gameController, Effect effect, Quantity quantityOfDiceToExile, IEnumerable<Condition> conditions, IEnumerable<DieType> dieTypes)
			: base(gameController, effect, conditions)
		{
			// Watching starts in the constructor, so every action after creation is checked
			// against the conditions.
			StartWatchingActions();
			QuantityOfDice = quantityOfDiceToExile;
			DieTypes = dieTypes;
		}

		public override void AfterAction(GameAction action)
		{
			int? amount = null;
			if (DoesGameActionMeetCondition(action, ActionTiming.After, ref amount))
			{
				// When a dice choice is open, exiling waits until that choice is answered instead
				// of running now.
				SelectDiceActivation selectDice = FindActivations<SelectDiceActivation>().FirstOrDefault();
				if (selectDice != null)
				{
					selectDice.AddResponse(a => DoEffect());
				}
				else if (action is ConvertDiceToHeroicDieAction)
				{
                    ConvertDiceToHeroicDieAction convertAction = action as ConvertDiceToHeroicDieAction;
					ExileDice(convertAction.DiceBeingConverted);
				}
				else
				{
					this.DoEffect();
				}
			}
		}


		public override void DoEffect()
		{
			// If the DieType is specified, exile one die of each specified DieType
			if (this.DieTypes != null && this.DieTypes.Count() > 0)
			{
				// The die types are handled in order, one die per type. Each step passes on the
				// next index, so a choice can pause the chain.
				ExileNextDieType(0);
			}
			// Otherwise, let the player choose what to exile
			else if (QuantityOfDice != null)
			{
				ActivateSelectDice(DiceInGame, QuantityOfDice, a => ExileDiceResponse(a), HeroCardControllers, SelectDiceReason.ExileDice, true);
			}
		}

		private void ExileDiceResponse(SelectDiceActivation activation, int? dieTypeIndex = null)
		{
			ExileDice(activation.SelectedDice);
            
            // If the DieType was specified, keep going
            if (dieTypeIndex != null)
            {
                ExileNextDieType(dieTypeIndex.Value);
            }
        }
        
        private void ExileNextDieType(int index)
        {
            // An index past the end of DieTypes ends the chain.
            if (this.DieTypes.Count() > index)
            {
                DieType dieType = this.DieTypes.ElementAt(index);
                IEnumerable<Die> dice = DiceInGame.Where(d => d.DieType == dieType);

                // If at least one of the dice is outside the supply, ask the player which one to exile
				if (dice.Any(d => !d.OwnerLocation.IsGeneralSupply))
				{
					ActivateSelectDice(dice, new Quantity(NumberType.Exactly, 1, 1), a => ExileDiceResponse(a, index + 1), HeroCardControllers, SelectDiceReason.ExileDice, true, null);
				}
                // If all of the dice are in the supply, no need to ask the player -- just exile the first one
                else if (dice.Count() > 0)
				{
					ExileDice(dice.Take(1));
					ExileNextDieType(index + 1);
				}
				else
				{
					// No die of this type is in the game, so the type is skipped.
					ExileNextDieType(index + 1);
				}
			}
        }
	}
}
