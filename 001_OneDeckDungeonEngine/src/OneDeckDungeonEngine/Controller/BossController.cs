/*
 * Wraps a Boss model so the game controller can work with it. At construction it builds challenge
 * box controllers from the boss's challenge boxes and an effect controller for the boss effect.
 * Health figures are read from the model on every access and never cached, so CurrentHealth always
 * reflects the model's current wounds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;


namespace Handelabra.OneDeckDungeon.Engine.Controller {
    public class BossController : ChallengeController {
        private List<ChallengeBoxController> _challengeBoxControllers;

        private Boss Boss { get; set; }

        public DungeonCard DungeonCard { get; set; }
        
        public override IEnumerable<ChallengeBoxController> ChallengeBoxControllers {
            get {
                return _challengeBoxControllers;
            }
        }

        public int TotalHealth {
            get {
                return Boss.TotalHealth;
            }
        }

        public EffectController EffectController { get; private set; }

        public int Wounds {
            get {
                return Boss.Wounds;
            }
        }

        public int CurrentHealth {
            get {
                // Not clamped, so it goes negative once wounds pass the total; for example, total
                // 10 with 12 wounds gives -2.
                return TotalHealth - Wounds;
            }
        }

        public DungeonCardController OwnerDungeonCardController {
            get {
                if (OwnerCardController != null) {
                    // The cast assumes the owning card controller is a DungeonCardController; any
                    // other type throws instead of yielding null.
                    return (DungeonCardController)OwnerCardController;
                }
                return null;
            }
        }

        public BossController(GameController gameController, Boss boss) : base(gameController, boss) {
            Boss = boss;
            _challengeBoxControllers = CreateChallengeBoxControllers(Boss.ChallengeBoxes);
            EffectController = EffectControllerFactory.CreateInstance(GameController, Boss.Effect);
        }

        public ChallengeBoxController FindChallengeBox(Func<ChallengeBoxController, bool> boxCritieria) {
            // Returns the first box that matches, in list order, or null when none matches.
            return ChallengeBoxControllers.Where(boxCritieria).FirstOrDefault();
        }
    }
}
