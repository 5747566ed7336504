/*
 * Moves the game to the next dungeon floor by asking the dungeon card to increase its floor, and
 * describes the floor number reached.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class IncreaseDungeonFloorAction : GameAction
    {
        public IncreaseDungeonFloorAction(GameController gameController, Model.Game game, BaseController source)
            : base(gameController, game, source)
        {
        }

        public override void DoAction()
        {
            this.Game.DungeonCard.IncreaseDungeonFloor();
        }

        public override String ToFriendlyString()
        {
            return "The dungeon floor increased to " + this.CurrentDungeonFloorNumber + ".";
        }
    }
}
