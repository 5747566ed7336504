/*
 * Reveals new doors. It asks GameController how many doors to explore, then calls
 * AddDoorToDoorArea that many times and records each door returned. It stops early as soon as no
 * door comes back. The recorded list drives both the door count and the friendly text.
 */
using System;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ExploreAction : GameAction
    {
        /// <summary>
        /// Filled only by DoAction. It starts empty, so NumberOfDoorsExplored is 0 before the
        /// action runs.
        /// </summary>
        private List<EncounterCardController> _doorsExplored;

        public int NumberOfDoorsExplored
        {
            get
            {
                return DoorsExplored.Count();
            }
        }

        public IEnumerable<EncounterCardController> DoorsExplored
        {
            get
            {
                return _doorsExplored;
            }
        }

        public ExploreAction(GameController gameController, Game game, BaseController source)
            : base(gameController, game, source)
        {
            _doorsExplored = new List<EncounterCardController>();
        }

        public override void DoAction()
        {
            int num = GameController.GetNumberOfDoorsToExplore();
            // Example: with 3 doors to explore, if the second call returns null, the loop breaks
            // and only 1 door is recorded. A count of zero or less skips the loop.
            for (int i = 0; i < num; ++i)
            {
                EncounterCardController door = AddDoorToDoorArea();
                if (door ==  null)
                {
                    break;
                }
                _doorsExplored.Add(door);
            }
        }

        public override string ToFriendlyString()
        {
            return "The heroes explore the dungeon, revealing " + NumberOfDoorsExplored + " new doors: " + DoorsExplored.ToCommaList(false, false, null, ecc => ecc.Title);
        }
    }
}
