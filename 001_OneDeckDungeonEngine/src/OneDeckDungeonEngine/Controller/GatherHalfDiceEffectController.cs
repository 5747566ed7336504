/*
 * Halves the number of non-heroic dice a hero gathers, rounding up from the hero's stat for that
 * die type.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class GatherHalfDiceEffectController : EffectController
    {
        public GatherHalfDiceEffectController(GameController gameController, Effect effect) : base(gameController, effect)
        {
            AddToAskList(AskType.GatherDiceAmount);
        }

        public override int? AskForGatherDiceAmount(HeroCardController heroGatheringDice, DieType dieTypeBeingGathered)
        {
            // Heroic dice are left to the base answer.
            if (dieTypeBeingGathered == DieType.Heroic)
            {
                return base.AskForGatherDiceAmount(heroGatheringDice, dieTypeBeingGathered);
            }
            // Integer division rounds up here: a stat of 5 gives (5+1)/2 = 3, a stat of 4 gives 2,
            // and 1 gives 1.
            return (heroGatheringDice.GetStat(dieTypeBeingGathered).Value + 1) / 2;
        }

        public override void DoEffect() 
        {            
        }
    }
}
