/*
 * Stores a heroic die for this feat after each explore action and each flee action, using the
 * storage routine inherited from its base controller.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ManaChargeHeroicFeatController : HeoricFeatStorageController
    {
        public ManaChargeHeroicFeatController(GameController gameController, HeroicFeat heroicFeat) : base(gameController, heroicFeat)
        {
        }

        public override void AfterAction(GameAction action)
        {
            if (IsExploreAction(action) || IsFleeAction(action))
            {
                StoreHeroicDie();
            }
        }
    }
}
