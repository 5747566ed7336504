/*
 * Spends time to place a heroic die from the general supply, at a fixed value, into a challenge
 * box chosen by the owning hero. A solo hero chooses between 1 time for a value of 4 and 3 time
 * for a value of 6; with more heroes the cheaper option runs without asking.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class OpeningShotHeroicFeatController : HeroicFeatController
	{
		public OpeningShotHeroicFeatController(GameController gameController, HeroicFeat heroicFeat)
			: base(gameController, heroicFeat)
		{
		}

		public override void DoEffect()
		{
			if (this.NumberOfHeroes == 1)
			{
				List<EffectChoice> choices = new List<EffectChoice>();
				choices.Add(new EffectChoice("{Time}{Arrow}{Heroic}[b]4[/b]", () => DoEffect(0), 0));
				choices.Add(new EffectChoice("{Time}{Time}{Time}{Arrow}{Heroic}[b]6[/b]", () => DoEffect(1), 1));
				ActivateSelectEffect(this, choices, OwnerHeroCardController.ToEnumerable());
			}
			else
			{
				DoEffect(0);
			}
		}

        public override void DoEffect(int choiceIndex)
		{
            var timeToSpend = 1;
            var dieValue = 4;
            if (choiceIndex == 1)
            {
                timeToSpend = 3;
                dieValue = 6;
            }
            
			SpendTime(timeToSpend, SpendTimeReason.Effect, () => PlaceDieResponse(dieValue));
		}

		private void PlaceDieResponse(int dieValue)
		{
            var heroicDie = GeneralSupply.FindHeroicDice().FirstOrDefault();
			if (heroicDie != null)
			{
                // A box qualifies if the engine does not forbid the die there (no answer counts as
                // allowed) and it is either a multi box or its value is at most the die value;
                // e.g. a value of 4 fits a box of 4 but not one of 5.
                var boxesCanDiePlace = ActiveChallengeBoxesForCurrentChallenge.Where(cbc => (GameController.AskIfDieCanBePlacedInChallengeBox(heroicDie, cbc) ?? true) && (cbc.IsMultiBox || (cbc.BoxValue != null && cbc.BoxValue.Value <= dieValue)));
				SelectChallengeBoxAndPlaceDie(OwnerHeroCardController, boxesCanDiePlace, heroicDie, dieValue);
				StartWatchingActions();
			}
		}
	}
}
