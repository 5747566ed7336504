/*
 * Swaps the values of two non-heroic dice in the owning hero's dice pool. With fewer than two such
 * dice nothing happens. With exactly two they are swapped without asking, and with more the owner
 * selects exactly two.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SwapDiceValuesEffectController : EffectController
    {
        public IEnumerable<DieType> DieTypes { get; private set; }

        public SwapDiceValuesEffectController(GameController gameController, Effect effect, IEnumerable<DieType> dieTypes)
            : base(gameController, effect)
        {
            this.DieTypes = dieTypes;
        }


        public override void DoEffect()
        {
            IEnumerable<Die> dice = OwnerHeroCardController.DicePool.FindDiceAtLocation((Die d) => !d.IsHeroic());
            if (dice.Count() >= 2)
            {
                if (dice.Count() == 2)
                {
                    SwapDiceValues(dice.First(), dice.Last());
                }
                else
                {
                    ActivateSelectDice(dice, new Quantity(NumberType.Exactly, 2, 2), SwapDiceValuesResponse, OwnerHeroCardController.ToEnumerable(), SelectDiceReason.SwapDiceValues, true);
                }
            }
        }

        private void SwapDiceValuesResponse(Activation activation)
        {
            SelectDiceActivation activation2 = (SelectDiceActivation)activation;
            Die d = activation2.SelectedDice.First();
            Die d2 = activation2.SelectedDice.Last();
            // If the same die comes back as both the first and the last selection, no swap is
            // made.
            if (!ReferenceEquals(d, d2))
            {
                SwapDiceValues(d, d2);
            }
        }
    }
}
