/*
 * Supplies a fixed heroic die conversion rate by answering the HeroicDieConversionRate ask with
 * the number given to the constructor. DoEffect is empty, so the effect works only through that
 * answer.
 */
using Handelabra;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SetHeroicDieConversionRateEffectController : EffectController
    {
        public int HeroicDieConversionRate { get; private set; }

        public SetHeroicDieConversionRateEffectController(GameController gameController, Effect effect, int numberOfDice)
            : base(gameController, effect, null)
        {
            this.HeroicDieConversionRate = numberOfDice;
            AddToAskList(AskType.HeroicDieConversionRate);
        }

        public override void DoEffect()
        {
        }

        public override int? AskForHeroicDieConversionRate()
        {
            return this.HeroicDieConversionRate;
        }
    }
}
