/*
 * Records the game's final outcome on the model and describes that outcome in a message for the
 * player.
 */
using Handelabra;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class GameOverAction : GameAction
    {
        /// <summary>
        /// Whether the game ended in victory or defeat
        /// </summary>
        public EndingResult EndingResult { get; private set; }

        public GameOverAction(GameController gameController, Game game, BaseController source, EndingResult endingResult)
            : base(gameController, game, source)
        {
            this.EndingResult = endingResult;
        }

        public override void DoAction()
        {
            // Only the model is changed here; showing the end of the game is left to whatever
            // reads the result.
            Game.SetGameOverEndingResult(this.EndingResult);
        }

        public override string ToFriendlyString()
        {
            // Only the boss-defeated and heroes-defeated results have their own text; every other
            // value gets the generic message.
            switch (EndingResult)
            {
                case EndingResult.WinBossDefeated:
                    return "The heroes have vanished the boss and conquered the dungeon!";

                case EndingResult.LoseHeroesDefeated:
                    return "The heroes have been defeated by the foes and traps of the dungeon...";

                default:
                    return "The game has ended without a known EndingResult...";
            }
        }
    }
}
