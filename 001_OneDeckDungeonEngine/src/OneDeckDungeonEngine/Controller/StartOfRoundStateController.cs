using System;
using System.Linq;
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class StartOfRoundStateController : StateController
	{
		#region Constructors

		public StartOfRoundStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion
        #region Implemented Abstract Methods

        public override void RunState(bool fromSavedGame)
		{
			// The round index goes up every time this state runs.
			GameController.IncreaseRoundIndex();
			
			var dice = HeroCardControllers
				.SelectMany(hcc => hcc.HeroicFeatController.Storage.Dice)
				.ToList();

			// return the dice stored on heroic feats to the general supply
			if (dice.Count() > 0)
			{
				// Guarded so no move action is issued for an empty set.
				MoveDice(dice, GeneralSupply, MoveDieReason.HeroicFeatDiceCannotBeUsedDuringBossFight);
			}
			
			// No action triggers the potion check here, so it runs once by hand.
			AfterAction(null);
		}

		public override void AfterAction(GameAction gameAction)
		{
			// Skipped when a Continue prompt already exists, so the prompt is never added twice.
			if (IsCurrentState(StateType.StartOfRound) && !IsActivated<ContinueActivation>())
			{
				var potionActivations = FindActivations(a => a is PotionActivation);
				var nonPotionActivations = FindActivations(a => !(a is PotionActivation));

				// if there are only potions available to use
				if (potionActivations.Count() > 0 && nonPotionActivations.Count() == 0)
				{
					// if the activations return false for the associated effect controller, then the player doesn't have any valid targets for that potion (too many wounds, etc.)
					if (potionActivations.Any(a => (a as PotionActivation).PotionController.EffectController.IsConditionMet()))
					{
						// Lets players skip when potions are the only remaining choice.
						ActivateContinue(false, ContinueReason.SkipUsePotion);
					}
				}
			}
		}

		public override StateController GetNextStateController()
		{
			// Forest of Shadows mode inserts ResistPoison before GatherDice.
			if (IsForestOfShadowsMode)
			{
				return FindStateController(StateType.ResistPoison);
			}
			else
			{
				return FindStateController(StateType.GatherDice);
			}
		}

		public override string ToFriendlyString()
		{
			return "Any effects that occur at the beginning of a new boss round occur.";
		}

		#endregion
	}
}
