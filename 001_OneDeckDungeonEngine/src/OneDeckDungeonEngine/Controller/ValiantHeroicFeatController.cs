/*
 * A heroic feat that stores a heroic die, through its storage base class, after an open-door
 * action whose door is worth exactly 4 experience points.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ValiantHeroicFeatController : HeoricFeatStorageController
    {
        public ValiantHeroicFeatController(GameController gameController, HeroicFeat heroicFeat)
            : base(gameController, heroicFeat)
        {
        }

        public override void AfterAction(GameAction action)
        {
            if (IsOpenDoorAction(action, (OpenDoorAction a) => a.DoorBeingOpened.ExperiencePoints == 4))
            {
                StoreHeroicDie();
            }
        }
    }
}
