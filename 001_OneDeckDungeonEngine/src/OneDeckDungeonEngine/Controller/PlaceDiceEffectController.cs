/*
 * Places a heroic die from the general supply into an active armor challenge box chosen by the
 * owning hero. CanBeEnabledNow only checks that some armor box has room. DoEffect logs a warning
 * and does nothing when the supply holds no heroic die.
 */
using System.Collections.Generic;
using Handelabra;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class PlaceDiceEffectController : EffectController
    {
        public PlaceDiceEffectController(GameController gameController, Effect effect)
            : base(gameController, effect, null)
        {
        }

        public override bool CanBeEnabledNow()
        {
            return DoAnyArmorBoxesHaveSpaceForMoreDice();
        }

        public override void DoEffect()
        {
            Die die = this.GeneralSupply.FindDieAtLocation(d => d.DieType == DieType.Heroic);
            if (die != null)
            {
                // Only boxes that are both active and armor are offered to the hero.
                IEnumerable<ChallengeBoxController> activeArmorBoxes = FindActiveChallengeBoxes(cb => cb.IsArmor);
                SelectChallengeBoxAndPlaceDie(OwnerHeroCardController, activeArmorBoxes, die, 6);
            }
            else
            {
                Log.Warning("PlaceDiceEffectController.DoEffect() was called, but there were no applicable dice in the dice pool to place.");
            }
        }
    }
}
