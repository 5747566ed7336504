/*
 * Heroic feat that spends time to roll strength or agility dice. During a peril it is limited to
 * the peril option's die type, and it cannot be activated at all when that type is magic. DoEffect
 * offers a 1-time, one-die choice, plus a 3-time, two-dice choice for a solo hero. Each choice is
 * offered only for die types that have dice available, and when both types are possible the type
 * is picked in a second prompt.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class TransformationHeroicFeatController : HeroicFeatController
	{
		public TransformationHeroicFeatController(GameController gameController, HeroicFeat feat)
			: base(gameController, feat)
		{
		}

		public override bool CanBeActivatedNow()
		{
            if (IsCurrentChallengePeril())
            {
                if (CurrentPerilOptionDieType != null)
                {
                    if (CurrentPerilOptionDieType == DieType.Magic)
                    {
                        return false;
                    }
                }
            }
			return true;
		}

		public override void DoEffect()
		{
			List<EffectChoice> choices = new List<EffectChoice>();
			// Outside a peril both types are allowed; in a peril only the option's own type is, so
			// an agility option excludes strength.
			bool includeStrength = !IsCurrentChallengePeril() || CurrentPerilOptionDieType.HasValueWhere(dt => dt == DieType.Strength);
			bool includeAgility = !IsCurrentChallengePeril() || CurrentPerilOptionDieType.HasValueWhere(dt => dt == DieType.Agility);
			bool canRollStrength = includeStrength && FindAvailableDice(d => d.IsStrength()).Count() > 0;
			bool canRollAgility = includeAgility && FindAvailableDice(d => d.IsAgility()).Count() > 0;
			if (canRollStrength || canRollAgility)
			{
				string one = "{Time}{Arrow}";
				if (canRollStrength && canRollAgility)
				{
					choices.Add(new EffectChoice(one + "{RollStrength}/{RollAgility}", () => SelectDieTypeResponse(1, 1), 0));
				}
				else if (canRollStrength)
				{
					choices.Add(new EffectChoice(one + "{RollStrength}", () => SpendTimeToRollDice(1, 1, DieType.Strength), 0));
				}
				else if (canRollAgility)
				{
					choices.Add(new EffectChoice(one + "{RollAgility}", () => SpendTimeToRollDice(1, 1, DieType.Agility), 0));
				}
			}
			// Example: a solo hero with no peril and only strength dice available gets two
			// choices, 1 time for one strength die or 3 time for two.
			if (NumberOfHeroes == 1)
			{
				string three = "{Time}{Time}{Time}{Arrow}";
				if (canRollStrength && canRollAgility)
				{
					choices.Add(new EffectChoice(three + "{RollStrength}{RollStrength}/{RollAgility}{RollAgility}", () => SelectDieTypeResponse(3, 2), 1));
				}
				else if (canRollStrength)
				{
					choices.Add(new EffectChoice(three + "{RollStrength}{RollStrength}", () => SpendTimeToRollDice(3, 2, DieType.Strength), 1));
				}
				else if (canRollAgility)
				{
					choices.Add(new EffectChoice(three + "{RollAgility}{RollAgility}", () => SpendTimeToRollDice(3, 2, DieType.Agility), 1));
				}
			}
			// Two or more choices prompt the decision makers, a single choice runs at once, and no
			// choices does nothing.
			if (choices.Count() > 1)
			{
				ActivateSelectEffect(this, choices, DecisionMakers);
			}
            else if (choices.Count() == 1)
            {
                choices.First().Response();
            }
		}

		/// <summary>
		/// Reached only when both types can be rolled; it carries the chosen cost and die count
		/// into the die-type prompt.
		/// </summary>
		private void SelectDieTypeResponse(int timeToSpend, int numberOfDiceToRoll)
		{
			List<EffectChoice> choices = new List<EffectChoice>();
			var strength = numberOfDiceToRoll == 1 ? "{RollStrength}" : "{RollStrength}{RollStrength}";
			var agility = numberOfDiceToRoll == 1 ? "{RollAgility}" : "{RollAgility}{RollAgility}";
			choices.Add(new EffectChoice(strength, () => SpendTimeToRollDice(timeToSpend, numberOfDiceToRoll, DieType.Strength), 0));
			choices.Add(new EffectChoice(agility, () => SpendTimeToRollDice(timeToSpend, numberOfDiceToRoll, DieType.Agility), 1));
			ActivateSelectEffect(this, choices, DecisionMakers);
		}
	}
}
