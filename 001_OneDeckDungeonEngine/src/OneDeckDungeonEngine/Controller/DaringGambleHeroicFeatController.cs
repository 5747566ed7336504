using System;
using System.Linq;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// Controller for Daring Gamble Heroic Feat.
    /// </summary>
	public class DaringGambleHeroicFeatController : HeroicFeatController
	{
		
		public DaringGambleHeroicFeatController(GameController gameController, HeroicFeat heroicFeat) : base(gameController, heroicFeat)
		{
			
		}

        /// <summary>
        /// If there is only one hero, lets the player choose to roll one or two heroic dice; otherwise rolls one.
        /// </summary>
		public override void DoEffect()
		{
			// The two-dice choice is offered only in solo play.
			if (NumberOfHeroes == 1)
			{
				List<EffectChoice> choices = new List<EffectChoice>();
				
				choices.Add(new EffectChoice("{RollHeroic}", () => 
				              {
				                DoEffect(0);
				              }, 0));
				
				choices.Add(new EffectChoice("{RollHeroic}{RollHeroic}", () => 
				    {
				        DoEffect(1);
				    }, 1));
				
				ActivateSelectEffect(this, choices, DecisionMakers);
				
			}
			else
			{
				DoEffect(0);
			}
		}
		
		public override void DoEffect(int choiceIndex)
		{
			// Choice 0 rolls one die; any other index rolls two.
			int numberToRoll = choiceIndex == 0 ? 1 : 2;
			IEnumerable<Die> heroicDiceInSupply = FindDiceInGeneralSupply(d => d.IsHeroic());
			// Capped by the supply. Asking for 2 with 1 heroic die in supply rolls 1. With 0,
			// nothing moves, nothing is rolled, and no penalty check runs.
			int actualNumberToRoll = Math.Min(numberToRoll, heroicDiceInSupply.Count());
			
			// ToList fixes the chosen dice before MoveDice changes the supply, so the dice moved
			// are the same dice rolled.
			heroicDiceInSupply = heroicDiceInSupply.Take(actualNumberToRoll).ToList();
			if(actualNumberToRoll > 0)
			{
				MoveDice(heroicDiceInSupply, OwnerHeroCardController.DicePool, MoveDieReason.Effect);
				ActivateRollDice(heroicDiceInSupply, RollDiceReason.HeroicFeat, DecisionMakers.First(), (activation) => 
				                 {
				                 	CheckForPenaltyResponse(activation);
				                 });
			}
		}
		
		/// <summary>
		/// If any of the rolled dice are '1',
		/// all heroes take 1 wound
		/// all heroes spend 3 time
		/// </summary>
		/// <param name="activation">The just-finished roll dice activation</param>
		private void CheckForPenaltyResponse(RollDiceActivation activation)
		{
			// A single 1 among the rolled dice triggers the penalty once, not once per die.
			if (activation.DiceToRoll.Any(d => d.IsCurrentValue(1)))
			{
				TakeDamage(1, TakeDamageReason.Effect, OwnerHeroCardController);
				SpendTime(3, SpendTimeReason.Effect);
			}
			
			// The roll's After processing runs only once the penalty has been applied.
			GameController.AfterAction(activation.RollDiceAction);		
		}
		
		//Because this effect can roll two dice, it has more limits than the other Heroic Feats.
		public override bool IsEffectLimitedByAvailableDice(Activation activation, int? choiceIndex)
		{
			//If there aren't 2 or more available heroic dice
			var heroicDiceInSupply = FindAvailableDice(d => d.IsHeroic());
			
			int count = heroicDiceInSupply.Count();
			
			// Fewer than two available heroic dice counts as limited, even for the one-die choice.
			if(count < 2)
			{
				return true;
			}
			
			//The normal check for available dice if there are 2 dice available.	
			return base.IsEffectLimitedByAvailableDice(activation, choiceIndex);
		}
	}
}
