/*
 * Wraps a DungeonFloor model. In the constructor it builds separate controller lists for the
 * floor's peril and combat challenge boxes. It also creates an effect controller, but only when
 * the floor has an effect. The owning dungeon card controller is found on first access and cached
 * in a field. The combined box list is a set union of the combat and peril lists, built again on
 * each read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;


namespace Handelabra.OneDeckDungeon.Engine.Controller {
    public class DungeonFloorController : BaseController {
        private DungeonCardController _dungeonCardController;

        private List<ChallengeBoxController> _perilChallengeBoxControllers;
        private List<ChallengeBoxController> _combatChallengeBoxControllers;

        private DungeonFloor DungeonFloor { get; set; }

        public override BaseModel BaseModel {
            get {
				return DungeonFloor;
			}
		}

        public DungeonCardController OwnerDungeonCardController {
            get {
                // The lookup runs only until it returns a non-null controller; the cast expects
                // the owner card's controller to be a DungeonCardController.
                if (_dungeonCardController == null) {
                    _dungeonCardController = (DungeonCardController)FindCardController(DungeonFloor.OwnerDungeonCard);
                }
                return _dungeonCardController;
            }
        }

        public string Identifier {
            get {
                return DungeonFloor.Identifier;
            }
        }

        public string Title {
            get {
                return DungeonFloor.Title;
            }
        }

        public int FloorNumber {
            get {
                return DungeonFloor.FloorNumber;
            }
        }

        public IEnumerable<ChallengeBoxController> PerilChallengeBoxControllers {
            get {
                return _perilChallengeBoxControllers;
            }
        }

        public IEnumerable<ChallengeBoxController> CombatChallengeBoxControllers {
            get {
                return _combatChallengeBoxControllers;
            }
        }

        public IEnumerable<ChallengeBoxController> ChallengeBoxControllers {
            get {
                // The union yields combat boxes first, then peril boxes, and drops any controller
                // that appears in both lists.
                return CombatChallengeBoxControllers.Union(PerilChallengeBoxControllers);
            }
        }

        public EffectController EffectController { get; private set; }

        
        public DungeonFloorController(GameController gameController, DungeonFloor dungeonFloor) : base(gameController) {
            DungeonFloor = dungeonFloor;

            _perilChallengeBoxControllers = CreateChallengeBoxControllers(DungeonFloor.PerilChallengeBoxes);
			_combatChallengeBoxControllers = CreateChallengeBoxControllers(DungeonFloor.CombatChallengeBoxes);

			// EffectController stays null for floors without an effect, so callers must check it
			// before use.
			if (DungeonFloor.Effect != null) {
				EffectController = EffectControllerFactory.CreateInstance(GameController, DungeonFloor.Effect);
			}
        }

        public ChallengeBoxController FindPerilChallengeBox(Func<ChallengeBoxController, bool> boxCriteria) {
			// Returns the first matching peril box in list order, or null when none matches.
			return PerilChallengeBoxControllers.Where(boxCriteria).FirstOrDefault();
		}

		public ChallengeBoxController FindCombatChallengeBox(Func<ChallengeBoxController, bool> boxCriteria) {
			// Searches only combat boxes, in list order, returning null when none matches.
			return CombatChallengeBoxControllers.Where(boxCriteria).FirstOrDefault();
		}
    }
}
