/*
 * Sends game-related analytics events, each carrying the dungeon, difficulty, a key per hero and
 * whether the game was continued. Start and game-over events go straight to Unity Analytics when
 * it is enabled and log a warning on any non-Ok result. Other events go through the base class's
 * LogEvent.
 */
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Model;
using UnityEngine;
using UnityEngine.Analytics;

namespace Handelabra.OneDeckDungeon.View
{
    public class ODDAnalyticsHelper : AnalyticsHelper
    {
        public static void LogGameStart(Game game, bool isContinued)
        {
            // When Unity analytics is disabled, nothing is built or sent.
            if (UnityEnabled)
            {
                Debug.Log("Analytics LogGameStart: " + isContinued);
                var gameParameters = GetGameParameters(game, isContinued);
                var result = AnalyticsEvent.GameStart(gameParameters);
                if (result != AnalyticsResult.Ok)
                {
                    Debug.LogWarningFormat("Unity Analytics error: {0}", result);
                }
            }
        }

        public static void LogGameOver(Game game, EndingResult endingResult)
        {
            if (UnityEnabled)
            {
                Debug.Log("Analytics LogGameOver");
                var gameParameters = GetGameParameters(game);
                // Game-over events add the ending result as its enum name on top of the shared
                // parameters.
                gameParameters["EndingResult"] = endingResult.ToString();
                var result = AnalyticsEvent.GameOver(eventData: gameParameters);
                if (result != AnalyticsResult.Ok)
                {
                    Debug.LogWarningFormat("Unity Analytics error: {0}", result);
                }
            }
        }

        /// <summary>
        /// This path has no UnityEnabled check of its own. It always builds the parameters and
        /// hands them to LogEvent.
        /// </summary>
        public static void LogOtherGameEvent(string name, Game game, bool isContinued = false)
        {
            var gameParameters = GetGameParameters(game, isContinued);
            LogEvent(name, gameParameters, true);
        }

        /// <summary>
        /// The dictionary is rebuilt on every call. For a game with two heroes the keys are
        /// Dungeon, Difficulty, Hero0, Hero1 and IsContinued.
        /// </summary>
        static Dictionary<string, object> GetGameParameters(Game game, bool isContinued = false)
        {
            var gameParameters = new Dictionary<string, object>();
            gameParameters["Dungeon"] = game.DungeonCard.Identifier;
            gameParameters["Difficulty"] = game.Difficulty.ToString();
            // Count() and ElementAt() walk HeroCards on each loop pass, and each hero index
            // becomes part of its key name.
            for (int i = 0; i < game.HeroCards.Count(); i++)
            {
                gameParameters["Hero" + i] = game.HeroCards.ElementAt(i).Identifier;
            }
            gameParameters["IsContinued"] = isContinued;
            return gameParameters;
        }
    }
}
