/*
 * Passive heroic feat that cannot be activated or heal damage, yet stays usable in boss fights. It
 * watches actions, and each time potion tokens are reduced anywhere other than on a heroic feat
 * controller, it adds one potion token to itself.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class MixHeroicFeatController : HeroicFeatController
	{
        public override bool IsUsableInBossFight { get { return true; } }
        
		public MixHeroicFeatController(GameController gameController, HeroicFeat heroicFeat)
			: base(gameController, heroicFeat)
		{
			StartWatchingActions();
		}

		public override bool CanHealDamage()
		{
			return false;
		}

		public override bool CanBeActivatedNow()
		{
			return false;
		}

		public override void AfterAction(GameAction action)
		{
			if (IsAdjustPotionTokensAction(action, a => a.IsAdjustingOnHeroicFeatController == false && a.PotionTokensAdjustment < 0))
			{
				AdjustPotionTokens(1, this);
			}
		}

		public override void DoEffect()
		{
		}
	}
}
