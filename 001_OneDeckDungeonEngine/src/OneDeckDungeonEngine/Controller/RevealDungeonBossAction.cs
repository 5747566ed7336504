/*
 * Makes the dungeon boss the current challenge. The boss controller is read from the dungeon card
 * controller each time it is needed, and its model challenge is looked up and set as the game's
 * current challenge.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class RevealDungeonBossAction : GameAction
    {
        public BossController DungeonBossController { get { return this.GameController.DungeonCardController.BossController; } }

        public RevealDungeonBossAction(GameController gameController, Model.Game game, BaseController source)
            : base(gameController, game, source)
        {
        }

        public override void DoAction()
        {
            Model.Challenge challenge = this.FindChallenge(this.DungeonBossController);

            this.Game.SetCurrentChallenge(challenge);
        }

        public override String ToFriendlyString()
        {
            return "The party encounters a " + this.DungeonBossController.Title + ", the boss of the dungeon!";
        }
    }
}
