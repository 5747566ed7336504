/*
 * Each time an experience-point gain action is seen, a heroic die is stored on this feat.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class KnowledgeHeroicFeatController : HeoricFeatStorageController
	{
		public KnowledgeHeroicFeatController(GameController gameController, HeroicFeat feat)
			: base(gameController, feat)
		{
		}

		public override void AfterAction(GameAction action)
		{
			if (IsGainExperiencePointsAction(action))
			{
				StoreHeroicDie();
			}
		}
	}
}
