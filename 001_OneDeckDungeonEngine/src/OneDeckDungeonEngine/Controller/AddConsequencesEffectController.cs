/*
 * Raises the wounds, time or poison that a pending SufferConsequencesAction will impose, before
 * that action runs. The constructor stores fixed amounts and optional conditions, then registers
 * for the three adjustment ask types. BeforeAction asks all three Ask overrides. Each override
 * returns null unless its amount is set and ShouldAddConsequences passes. Otherwise it returns the
 * amount scaled by GetMultipliedValue, which multiplies it by counts of matching dice in the owner
 * encounter's challenge boxes. Any non-null result is handed to AdjustSufferConsequencesValues
 * together with the nulls.
 */
using System;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// Controller for effect that increases consequences taken or or the given suffer action.
    /// </summary>
	public class AddConsequencesEffectController : EffectController
	{
		/// <summary>
		/// Base wounds added per trigger; null means this effect never adjusts wounds. Time and
		/// poison below follow the same rule.
		/// </summary>
		public int? AmountOfWounds { get; private set; }
		public int? AmountOfTime { get; private set; }
		public int? AmountOfPoison { get; private set; }
		/// <summary>
		/// Minimum wounds the suffer action must carry for the effect to apply; null means no wound
		/// threshold. The time and poison thresholds work the same way.
		/// </summary>
		public int? IfAmountOfWounds { get; private set; }
		public int? IfAmountOfTime { get; private set; }
		public int? IfAmountOfPoison { get; private set; }
		/// <summary>
		/// Die face to count on the current challenge. When set, it both multiplies the added
		/// amount and requires at least one die showing that face.
		/// </summary>
		public int? PerDieValueOnChallenge { get; private set; }
		public int? PerHeroicDieOnChallenge { get; private set; }
		/// <summary>
		/// Minimum die count in the fullest active challenge box; this fails whenever there are no
		/// active boxes.
		/// </summary>
		public int? IfQuantityOfDiceInChallengeBox { get; private set; }
		/// <summary>
		/// When true, every active box with skulls must be fully covered, and this fails if there
		/// are no active boxes.
		/// </summary>
		public bool IfAllSkullsCovered { get; private set; }
		
		public AddConsequencesEffectController(GameController gameController,
		                                       Effect effect, 
		                                       int? amountOfWounds, 
		                                       int? amountOfTime,
		                                       int? amountOfPoison,
		                                       int? ifAmountOfTime,
		                                       int? ifAmountOfWounds,
		                                       int? ifAmountOfPoison,
		                                       int? perDieValueOnChallenge,
		                                       int? perHeroicDieOnChallenge,
		                                       int? ifQuantityOfDiceInChallengeBox,
		                                       bool ifAllSkullsCovered) 
									 : base(gameController, effect)
		{
			StartWatchingActions();
			
			AmountOfWounds = amountOfWounds;
			AmountOfTime = amountOfTime;
			AmountOfPoison = amountOfPoison;
			IfAmountOfTime = ifAmountOfTime;
			IfAmountOfWounds = ifAmountOfWounds;
			IfAmountOfPoison = ifAmountOfPoison;
			PerDieValueOnChallenge = perDieValueOnChallenge;
			PerHeroicDieOnChallenge = perHeroicDieOnChallenge;
			IfQuantityOfDiceInChallengeBox = ifQuantityOfDiceInChallengeBox;
			IfAllSkullsCovered = ifAllSkullsCovered;
			
			// Registers for the three ask types answered by the AskFor...Adjustments overrides
			// below.
			AddToAskList(AskType.AmountOfDamageAdjustments);
			AddToAskList(AskType.AmountOfTimeAdjustments);
			AddToAskList(AskType.AmountOfPoisonAdjustments);
		}
			
		
		public override void BeforeAction (GameAction action)
		{
			if (IsSufferConsequencesAction(action))
			{
				SufferConsequencesAction suffer = action as SufferConsequencesAction;
		        bool isAssumption = false;
		        // Each ask receives both the current values, which other effects may already have
		        // lowered, and the original values, so thresholds can use the smaller of the two.
		        int? initialWounds = AskForAmountOfDamageAdjustments(suffer.WoundConsequences, suffer.TimeConsequences, suffer.PoisonConsequences,
		                                                      suffer.OriginalWoundConsequences, suffer.OriginalTimeConsequences, suffer.OriginalPoisonConsequences, ref isAssumption);
		        int? initialTime = AskForAmountOfTimeAdjustments(suffer.WoundConsequences, suffer.TimeConsequences, suffer.PoisonConsequences,
		                                                      suffer.OriginalWoundConsequences, suffer.OriginalTimeConsequences, suffer.OriginalPoisonConsequences, ref isAssumption);
		        int? initialPoison = AskForAmountOfPoisonAdjustments(suffer.WoundConsequences, suffer.TimeConsequences, suffer.PoisonConsequences,
		                                                      suffer.OriginalWoundConsequences, suffer.OriginalTimeConsequences, suffer.OriginalPoisonConsequences, ref isAssumption);
				
				// No adjustment is made when all three are null; null components are still passed
				// and are skipped by AdjustSufferConsequencesValuesAction.
				if (initialWounds.HasValue || initialTime.HasValue || initialPoison.HasValue)
				{
					AdjustSufferConsequencesValues((SufferConsequencesAction)action, initialWounds, initialTime, initialPoison);
				}
			}
		}
		
		public override void DoEffect ()
		{
			
		}
		
		public override int? AskForAmountOfDamageAdjustments(int amountOfIncomingDamage, int amountOfIncomingTime, int amountOfIncomingPoison, int originalIncomingDamage, int originalIncomingTime, int originalIncomingPoison, ref bool isAssumption)
		{
			if (AmountOfWounds != null && ShouldAddConsequences(amountOfIncomingDamage, amountOfIncomingTime, amountOfIncomingPoison, originalIncomingDamage, originalIncomingTime, originalIncomingPoison))
			{
				// Example: AmountOfWounds 1 with PerDieValueOnChallenge 6 and three dice showing 6
				// returns 3.
				return GetMultipliedValue(AmountOfWounds.Value);
			}
			
			return null;	
		}
		
		public override int? AskForAmountOfTimeAdjustments(int amountOfIncomingDamage, int amountOfIncomingTime, int amountOfIncomingPoison, int originalIncomingDamage, int originalIncomingTime, int originalIncomingPoison, ref bool isAssumption)
		{
			if (AmountOfTime != null && ShouldAddConsequences(amountOfIncomingDamage, amountOfIncomingTime, amountOfIncomingPoison, originalIncomingDamage, originalIncomingTime, originalIncomingPoison))
			{
				return GetMultipliedValue(AmountOfTime.Value);
			}
			
			return null;	
		}
		
		public override int? AskForAmountOfPoisonAdjustments(int amountOfIncomingDamage, int amountOfIncomingTime, int amountOfIncomingPoison, int originalIncomingDamage, int originalIncomingTime, int originalIncomingPoison, ref bool isAssumption)
		{
			if (AmountOfPoison != null && ShouldAddConsequences(amountOfIncomingDamage, amountOfIncomingTime, amountOfIncomingPoison, originalIncomingDamage, originalIncomingTime, originalIncomingPoison))
			{
				return GetMultipliedValue(AmountOfPoison.Value);
			}
			
			return null;	
		}

		/// <summary>
		/// Takes a value and multiplies it based on the effect being able to scale by a die on the challenge.
		/// </summary>
		/// <returns>The multiplied value.</returns>
		/// <param name="initialValue">Initial value.</param>
		private int GetMultipliedValue(int initialValue)
		{
			// Both multipliers apply in turn, over dice in every challenge box of the owner
			// encounter. Example: initial 2, two dice showing the counted face and one heroic die
			// gives 2*2*1 = 4. No heroic dice gives 0.
			int finalValue = initialValue;
			
			if (PerDieValueOnChallenge != null)
			{
				var diceWithSpecificValue = OwnerEncounterCardController.ChallengeController.ChallengeBoxControllers.SelectMany(cbc => cbc.Dice).Where(d => d.IsCurrentValue(PerDieValueOnChallenge.Value));
                int numberDiceWithSpecificValue = diceWithSpecificValue.Count();
				finalValue *= numberDiceWithSpecificValue;
			}
			
			if (PerHeroicDieOnChallenge != null)
			{
				var heroicDice = OwnerEncounterCardController.ChallengeController.ChallengeBoxControllers.SelectMany(cbc => cbc.Dice).Where(d => d.IsHeroic());
				finalValue *= heroicDice.Count();
			}
			
			return finalValue;
		}

		/// <summary>
		/// Returns true if consequences should be added.
		/// </summary>
		/// <returns><c>true</c>, if add consequences was shoulded, <c>false</c> otherwise.</returns>
		/// <param name="incomingDamage">Incoming damage.</param>
		/// <param name="incomingTime">Incoming time.</param>
		/// <param name="incomingPoison">Incoming poison.</param>
		/// <param name="originalDamage">Original damage.</param>
		/// <param name="originalTime">Original time.</param>
		/// <param name="originalPoison">Original poison.</param>
		private bool ShouldAddConsequences(int incomingDamage, int incomingTime, int incomingPoison, int originalDamage, int originalTime, int originalPoison)
		{
			// Starts true and ANDs in each configured condition, so with no conditions set it
			// returns true.
			bool value = true;
            // This value is used to check against the minimum value, IfAmountOfX. But, since each consequence type has a minimum, but incoming consequences can be lower,
            // eg if the consequences were reduced by Bread's effect, then we have to choose the lower of the two.
            int orignalInspection = Math.Min(incomingDamage, originalDamage);
			// Example: IfAmountOfWounds 2, incoming 1 and original 3 gives min 1, so the check
			// fails.
			if (IfAmountOfWounds != null)
			{
				value &= orignalInspection >= IfAmountOfWounds.Value;
			}
            orignalInspection = Math.Min(incomingTime, originalTime);
			if (IfAmountOfTime != null)
			{
				value &= orignalInspection >= IfAmountOfTime.Value;
			}
            orignalInspection = Math.Min(incomingPoison, originalPoison);
			if (IfAmountOfPoison != null)
			{
				value &= orignalInspection >= IfAmountOfPoison.Value;
			}
			
			// Without a die showing the counted face, the multiplier in GetMultipliedValue would
			// be zero, so the effect is refused outright.
			if (PerDieValueOnChallenge != null && OwnerEncounterCardController != null)
			{
				var diceWithSpecificValue = OwnerEncounterCardController.ChallengeController.ChallengeBoxControllers.SelectMany(cbc => cbc.Dice).Where(d => d.IsCurrentValue(PerDieValueOnChallenge.Value));
				int count = diceWithSpecificValue.Count();
				value &= count > 0;
			}
			
			if (ActiveChallengeBoxesForCurrentChallenge != null && ActiveChallengeBoxesForCurrentChallenge.Count() > 0)
			{
				if (IfQuantityOfDiceInChallengeBox != null)
				{
					// Uses the box holding the most dice. Example: boxes with 1 and 3 dice against
					// a threshold of 2 pass.
					int qty = ActiveChallengeBoxesForCurrentChallenge.Select(cbc => cbc.Dice.Count()).Max();
					value &= qty >= IfQuantityOfDiceInChallengeBox.Value;
				}
				
				if (IfAllSkullsCovered)
				{
					// Boxes without skulls are ignored. If no active box has skulls, All returns
					// true.
					value &= ActiveChallengeBoxesForCurrentChallenge.Where(cbc => cbc.HasSkulls).All(cbc => cbc.IsFullyCovered);
				}
			}
			//If we didn't have any active challenge boxes, the box conditions cannot be met.
			else if (IfQuantityOfDiceInChallengeBox != null || IfAllSkullsCovered)
			{
				value = false;
			}
			
			return value;
		}
	}
}
