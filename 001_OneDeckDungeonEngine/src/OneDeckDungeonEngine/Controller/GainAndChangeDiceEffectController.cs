/*
 * Gives the owning hero the dice in DieCombosToGain and then lets the hero change them. It reuses
 * the inherited change logic with the quantity, target combos and spend-on-skill flag passed to
 * the constructor.
 */
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class GainAndChangeDiceEffectController : ChangeDiceEffectController
    {
        public IEnumerable<DieCombo> DieCombosToGain;

        public GainAndChangeDiceEffectController(GameController gameController, Effect effect, IEnumerable<DieCombo> dieCombosToGain, Quantity quantityToChange, IEnumerable<DieCombo> toDieCombos, bool mustSpendOnSkill, bool pickFromDieValue)
            : base(gameController, effect, quantityToChange, null, toDieCombos, mustSpendOnSkill, pickFromDieValue)
        {
            this.DieCombosToGain = dieCombosToGain;
        }

        public override void DoEffect()
        {
            List<Die> gainedDice = new List<Die>();
            // The change step runs inside the callback, so it acts on the dice that GainDice
            // passes in rather than on the hero's whole pool.
            base.GainDice(OwnerHeroCardController, DieCombosToGain, 0, gainedDice, false, dice =>
            {
                this.SelectAndChangeDice(dice, this.ToDieCombos, this.Quantity, this.MustUseOnSkill);
            });
        }
    }
}
