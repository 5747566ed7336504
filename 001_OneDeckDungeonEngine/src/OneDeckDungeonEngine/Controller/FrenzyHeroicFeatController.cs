using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// Controller for Frenzy Heroic Feat.
    /// </summary>
	public class FrenzyHeroicFeatController : HeoricFeatStorageController
	{
		public FrenzyHeroicFeatController(GameController gameController, HeroicFeat feat) : base(gameController, feat)
		{
			
		}
		
		public override void AfterAction(GameAction action)
		{
			//Every time this hero takes damage (and the current challenge is not a boss and the damage will not kill the hero)
			if (!IsCurrentChallengeBoss() && IsTakeDamageAction(action, (takeDamageAction) => takeDamageAction.AmountOfDamage > 0
			                                                    && takeDamageAction.HeroTakingDamage == OwnerHeroCardController
			                                                   && WillHeroSurviveDamage(takeDamageAction.HeroTakingDamage)))
			{
				TakeDamageAction takeDamageAction = action as TakeDamageAction;
				//Store heroic dice on a 1:1 basis with wounds taken.
				for (int i = 0; i < takeDamageAction.AmountOfDamage; i++)
				{
					//But only up to the number of heroic dice max.
					if (NumberOfStoredDice + (WaitingForHeroicDice ?? 0) >= MaximumNumberOfStoredDice)
					{
						break;
					}
					//If there is insufficient heroic dice, then this class waits for additional heroic dice to come in.
					if (StoreHeroicDie() == null && IsCurrentState(StateType.SufferConsequences))
					{
						//WaitingForHeroicDice will always be set so long as someone takes damage during an encounter
						WaitingForHeroicDice = (WaitingForHeroicDice.HasValue ? (WaitingForHeroicDice.Value + 1) : 1);
					}
				}
			}
			// Runs for every action, not only qualifying damage.
			base.AfterAction(action);
		}
		
	}
}
