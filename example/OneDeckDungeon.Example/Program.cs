/*
 * Reads a dungeon, heroes and an optional seed from the arguments, refuses anything not playable,
 * builds a Game and runs it through a GameController to its end. Play subscribes to performed
 * actions for output and starts the game. It then loops: among enabled activations sorted by
 * Priority, the first one Answer accepts is proceeded; failing that, the controller enters its
 * next state when ready; otherwise the loop stops. A step cap bounds the loop, and the exit code
 * is 0 only when the game reached an ending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.View;

namespace OneDeckDungeon.Example
{
    /// <summary>
    /// Plays a game of One Deck Dungeon on the console, as the front end's GameViewController drives the engine:
    /// the heroes answer every activation with a simple choice until the game is over.
    /// Usage: OneDeckDungeon.Example [dungeon] [hero] [second hero] [--seed N]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int seed = 1;
            var names = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                // "--seed" consumes the next argument as well. A trailing "--seed" with nothing
                // after it is kept as a name, and int.Parse throws on a non-numeric seed.
                if (args[i] == "--seed" && i + 1 < args.Length)
                {
                    seed = int.Parse(args[++i]);
                }
                else
                {
                    names.Add(args[i]);
                }
            }

            // The first name is the dungeon and the rest are heroes. With no names this gives
            // DragonsCave with a Warrior, and with one name that dungeon with a Warrior.
            string dungeon = names.Count > 0 ? names[0] : "DragonsCave";
            IEnumerable<string> heroes = names.Count > 1 ? names.Skip(1) : new[] { "Warrior" };

            // Only what the store has paid out may be played, as on the front end's new-game screen.
            string unpaid = DLCHelper.IsDungeonPlayable(dungeon) ? heroes.FirstOrDefault(h => !DLCHelper.IsHeroPlayable(h)) : dungeon;
            // unpaid holds the dungeon's name when the dungeon itself is locked. Otherwise it
            // holds the first locked hero, or null when all may be played.
            if (unpaid != null)
            {
                Console.WriteLine(unpaid + " needs a purchase.");
                return 1;
            }

            var game = new Game(dungeon, heroes, new[] { "Healing" }, seed);
            EndingResult? ending = Play(new GameController(game), Console.WriteLine);
            Console.WriteLine(ending.HasValue ? "Game over: " + ending.Value : "The game stopped before its end.");
            return ending.HasValue ? 0 : 1;
        }

        /// <summary>
        /// Starts the game and answers the activations until it is over; returns the ending, or null if no choice was left.
        /// </summary>
        public static EndingResult? Play(GameController gameController, Action<string> output, int maximumSteps = 20000)
        {
            // The handler stays subscribed for the controller's lifetime, so every performed
            // action is written out as it happens.
            gameController.OnDidPerformActionInvoker += action => output(action.ToFriendlyString());
            gameController.StartGame(false, true);

            for (int step = 0; step < maximumSteps && !gameController.IsGameOver; step++)
            {
                // Answer runs inside the search and supplies the activation's choice before
                // Proceed. It returns false only before giving any information, and the search
                // then tries the next activation. OrderBy is stable, so equal priorities keep the
                // controller's order. Types with priority int.MaxValue are never chosen.
                Activation activation = gameController.CurrentActivations.Where(a => a.IsEnabled).OrderBy(Priority).FirstOrDefault(a => Priority(a) < int.MaxValue && Answer(gameController, a));
                if (activation != null)
                {
                    activation.Proceed();
                }
                else if (gameController.IsReadyToEnterNextState)
                {
                    gameController.EnterNextState();
                }
                else
                {
                    // Nothing could be answered and the state cannot advance, so the loop ends.
                    // The ending may then still be null.
                    break;
                }
            }

            // Null both when the loop stopped early and when maximumSteps ran out first.
            return gameController.Game.GameOverEndingResult;
        }

        /// <summary>
        /// Lower values are tried first, so pending dice rolls are resolved before descending,
        /// placing dice, answering selections, exploring or continuing.
        /// </summary>
        public static int Priority(Activation activation)
        {
            if (activation is RollDiceActivation) return 0;
            if (activation is DescendActivation) return 1;
            if (activation is ChallengeBoxActivation) return 2;
            if (activation is SelectCardActivation || activation is SelectDiceActivation || activation is SelectDieTypeActivation
                || activation is SelectEffectActivation || activation is SelectNumberActivation || activation is SelectSkillActivation
                || activation is SelectChallengeBoxActivation || activation is PerilOptionsActivation || activation is EnterRoomOrFleeActivation
                || activation is ClaimLootActivation) return 3;
            if (activation is ExploreActivation || activation is ConvertExperienceToPotionActivation) return 4;
            if (activation is ContinueActivation) return 5;
            return int.MaxValue;
        }

        /// <summary>
        /// Gives the activation its simple choice: the first one offered, entering rooms, placing any die that fits.
        /// Like the view's physical dice, rolls are decided here (from the game's seeded random numbers).
        /// </summary>
        public static bool Answer(GameController gameController, Activation activation)
        {
            switch (activation)
            {
                case RollDiceActivation roll:
                    // Next's upper bound is exclusive, so a six-sided die gets a value from 1 to
                    // 6. Drawing from the game's own RNG keeps a whole run repeatable for a given
                    // seed.
                    roll.GiveInfo(roll.DiceToRoll.ToDictionary(d => d, d => gameController.Game.RNG.Next(1, d.NumberOfSides + 1)));
                    return true;
                case ChallengeBoxActivation box:
                    // The first pooled die this box accepts is placed. When none fits, false lets
                    // a lower-priority activation be tried instead.
                    Die die = gameController.DiceInDicePools.FirstOrDefault(d => box.IsValidDiePlacement(d));
                    if (die == null) return false;
                    box.PlaceDie(die);
                    return true;
                case SelectCardActivation select:
                    if (!select.CardChoices.Any()) return false;
                    select.GiveInfo(select.CardChoices.First());
                    return true;
                case SelectDiceActivation select:
                    // Offers the minimum count if set, else the maximum, else 1, taken from the
                    // front of the choices. Fewer are given if fewer are offered.
                    select.GiveInfo(select.DiceChoices.Take(select.MinimumNumberOfDice ?? select.MaximumNumberOfDice ?? 1).ToList());
                    return true;
                case SelectDieTypeActivation select:
                    if (!select.DieTypeChoices.Any()) return false;
                    select.GiveInfo(select.DieTypeChoices.First());
                    return true;
                case SelectEffectActivation select:
                    if (!select.EffectChoices.Any()) return false;
                    select.GiveInfo(select.EffectChoices.First());
                    return true;
                case SelectNumberActivation select:
                    if (!select.NumberChoices.Any()) return false;
                    select.GiveInfo(select.NumberChoices.First());
                    return true;
                case SelectSkillActivation select:
                    if (!select.SkillChoices.Any()) return false;
                    select.GiveInfo(select.SkillChoices.First());
                    return true;
                case SelectChallengeBoxActivation select:
                    if (!select.ChallengeBoxChoices.Any()) return false;
                    select.GiveInfo(select.ChallengeBoxChoices.First());
                    return true;
                case PerilOptionsActivation peril:
                    // Always answers with option 0.
                    peril.GiveInfo(0);
                    return true;
                case EnterRoomOrFleeActivation room:
                    room.GiveInfo(true);
                    return true;
                case ClaimLootActivation loot:
                    if (!loot.LootTypeChoices.Any()) return false;
                    loot.GiveInfo(loot.LootTypeChoices.First());
                    return true;
                default:
                    // The remaining listed types (descend, explore, potion conversion, continue)
                    // need no information and are simply proceeded.
                    return true;
            }
        }
    }
}
