using System;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// Controller for effect of Stormstone that removes all daamge from boss that has not been covered by challenge boxes.
    /// </summary>
	public class RemoveBossDamageEffectController : EffectController
	{
		public RemoveBossDamageEffectController(GameController gameController, Effect effect) : base(gameController, effect)
		{
			
		}
		
		public override void BeforeAction(GameAction action)
		{
			if (IsStrikingBoss(action))
			{
				DoEffect();
			}
		}

		public override void DoEffect()
		{
            // Heals one per uncovered box that has consequence skulls, not one per skull. Two such
            // boxes heal 2.
            int numActiveUncoveredConsequenceBoxes = GameController.DungeonCardController.BossController.ChallengeBoxControllers.Where(cbc => cbc.ConsequenceSkulls > 0 && !cbc.IsFullyCovered).Count();
            if (numActiveUncoveredConsequenceBoxes > 0)
            {
                HealDamage(GameController.DungeonCardController.BossController, numActiveUncoveredConsequenceBoxes);
            }
        }		
	}
}
