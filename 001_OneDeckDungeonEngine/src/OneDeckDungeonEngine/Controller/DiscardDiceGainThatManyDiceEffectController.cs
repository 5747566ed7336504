/*
 * Discards dice and gives the owning hero one die of DieComboToGain for each die discarded, unless
 * a peril limits the effect. ShouldDiscardDice returns false when IsEffectLimitedByPeril says so,
 * which stops both the base DoEffect and the overridden DiscardDiceResponse. CanBeEnabledNow also
 * requires at least one discardable die.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class DiscardDiceGainThatManyDiceEffectController : DiscardDiceEffectController
    {
        public DieCombo DieComboToGain { get; private set; }

        public DiscardDiceGainThatManyDiceEffectController(GameController gameController, Effect effect, IEnumerable<DieCombo> selectableDieCombosToDiscard, DieCombo dieComboToGain) : base(gameController, effect, null, selectableDieCombosToDiscard, false, null)
        {
            this.DieComboToGain = dieComboToGain;
        }

        protected override void DiscardDiceResponse(IEnumerable<Die> diceToDiscard)
        {
            if (this.ShouldDiscardDice())
            {
                base.DiscardDiceResponse(diceToDiscard);
                HeroCardController hero = OwnerHeroCardController;
                // The passed dice are counted again after the base discard. For example, three
                // discarded dice call GainDie three times.
                diceToDiscard.Count().For(i =>
                {
                    GainDie(hero, DieComboToGain);
                });
            }
        }

        public override bool CanBeEnabledNow()
        {
            if (FindDiscardableDice().Count() == 0)
            {
                return false;
            }

            return base.CanBeEnabledNow();
        }

        public override bool IsEffectLimitedByPeril()
        {
            if (IsCurrentChallengePeril())
            {
                DieType? dieType = DieComboToGain.DieType;
                // The effect is limited here only when a peril challenge is current, both die
                // types are known, the gained type is not Heroic and it differs from the peril
                // option's type. A Heroic gain skips this check and falls through to the base
                // rule.
                if (this.CurrentPerilOptionDieType.HasValue && dieType.HasValue && dieType.Value != DieType.Heroic)
                {
                    if (this.CurrentPerilOptionDieType.Value != dieType.Value)
                    {
                        return true;
                    }
                }
            }
            return base.IsEffectLimitedByPeril();
        }

        protected override bool ShouldDiscardDice()
        {
            return !IsEffectLimitedByPeril();
        }
    }
}
