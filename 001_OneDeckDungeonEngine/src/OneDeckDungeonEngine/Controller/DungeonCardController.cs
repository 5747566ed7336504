/*
 * Builds and holds the controllers for a DungeonCard. The constructor creates one
 * DungeonFloorController per floor, in the card's floor order, and then a BossController for the
 * card's boss. Both are made once and kept for the life of the controller. Floor queries filter
 * that fixed list. The active floors are those numbered at or below the card's current floor
 * number, which is read from the model each time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller {
    public class DungeonCardController : CardController {
        private List<DungeonFloorController> _dungeonFloorControllers;

        private DungeonCard DungeonCard {
            get {
                return (DungeonCard)Card;
            }
        }

        public DungeonDifficulty DungeonDifficulty {
            get {
                return DungeonCard.DungeonDifficulty;
            }
        }

        public IEnumerable<DungeonFloorController> ActiveDungeonFloorControllers {
            get {
                // Filtered lazily when enumerated. For example, with current floor 2, floors 1 and
                // 2 are returned and floor 3 is not.
                return DungeonFloorControllers.Where(f => f.FloorNumber <= CurrentFloorNumber);
            }
        }

        public IEnumerable<DungeonFloorController> DungeonFloorControllers {
            get {
                return _dungeonFloorControllers;
            }
        }

        public BossController BossController { get; private set; }

        public int CurrentFloorNumber {
            get {
                return DungeonCard.CurrentFloorNumber;
            }
        }

        public IEnumerable<Die> DiceInDungeonChallengeBoxes {
            get {
                // Flattens the dice from every floor's combat and peril boxes, whether the floor
                // is active or not; the boss's boxes are not included.
                return DungeonFloorControllers.SelectMany(dfc => dfc.ChallengeBoxControllers.SelectMany(cbc => cbc.Dice));
            }
        }

        public DungeonCardController(GameController gameController, DungeonCard dungeonCard) : base(gameController, dungeonCard) {
            // Floors are created before the boss controller.
            CreateDungeonFloorControllers();
            BossController = new BossController(GameController, DungeonCard.Boss);
        }

        private void CreateDungeonFloorControllers() {
            _dungeonFloorControllers = new List<DungeonFloorController>();
            foreach (DungeonFloor dungeonFloor in DungeonCard.DungeonFloors) {
                DungeonFloorController dungeonFloorController = new DungeonFloorController(GameController, dungeonFloor);
                _dungeonFloorControllers.Add(dungeonFloorController);
            }
        }

        public DungeonFloorController FindDungeonFloorController(Func<DungeonFloorController, bool> dungeonFloorCriteria) {
            // Returns the first matching floor in card order, or null when none matches.
            return FindDungeonFloorControllers(dungeonFloorCriteria).FirstOrDefault();
        }

        public IEnumerable<DungeonFloorController> FindDungeonFloorControllers(Func<DungeonFloorController, bool> dungeonFloorCriteria) {
            return DungeonFloorControllers.Where(dungeonFloorCriteria);
        }


    }
}
