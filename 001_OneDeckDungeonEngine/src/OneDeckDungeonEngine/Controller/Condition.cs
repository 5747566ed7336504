/*
 * Evaluates a trigger condition in two ways. IsConditionMet polls the current state or board, and
 * DoesGameActionMeetCondition checks a game action at a given timing, before or after. Both apply
 * InverseCondition, but at different scopes. IsPassive reports which condition types belong to the
 * passive set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class Condition : BaseController
	{
		public ConditionType ConditionType { get; private set; }
		/// <summary>
		/// Combos a rolled die must match for DieValuesRolled.
		/// </summary>
		public IEnumerable<DieCombo> IfDieCombos { get; private set; }
		public bool InverseCondition { get; private set; }

		/// <summary>
		/// A condition has no model of its own.
		/// </summary>
		public override BaseModel BaseModel => null;

		public Condition(GameController gameController, ConditionType conditionType, IEnumerable<DieCombo> ifDieCombos = null, bool inverseCondition = false)
			: base(gameController)
		{
			this.ConditionType = conditionType;
			this.IfDieCombos = ifDieCombos;
			this.InverseCondition = inverseCondition;
		}

		/// <summary>
		/// Types outside this switch yield false and skip inversion, so they stay false even when
		/// InverseCondition is set.
		/// </summary>
		public bool IsConditionMet()
		{
			var met = false;
			var conditionIsPassiveCondition = true;

			switch (this.ConditionType)
			{
				case ConditionType.StartOfTurn:
					met = IsCurrentState(StateType.StartOfTurn);
					break;
				case ConditionType.StartOfFloor:
					met = IsCurrentState(StateType.StartOfFloor);
					break;
				case ConditionType.StartOfEncounter:
					met = IsCurrentState(StateType.StartOfEncounter);
					break;
				case ConditionType.AnyBoxesEmpty:
					met = AreAnyBoxesEmpty();
					break;
				case ConditionType.ChooseDungeonOption:
					met = IsCurrentState(StateType.ChooseDungeonOption);
					break;
				case ConditionType.BossFight:
					met = IsCurrentChallengeBoss();
					break;
				case ConditionType.StartOfRound:
					met = IsCurrentState(StateType.StartOfRound);
					break;
				case ConditionType.EndOfRound:
					met = IsCurrentState(StateType.EndOfRound);
					break;
				default:
					conditionIsPassiveCondition = false;
					break;
			}

			if (conditionIsPassiveCondition && this.InverseCondition)
			{
				met = !met;
			}

			return met;
		}

		/// <summary>
		/// numberOfTimesConditionIsMet is written only by DieValuesRolled, and only when a die
		/// matches; otherwise the caller's value is kept. A null hero makes UsePotion accept any
		/// hero.
		/// </summary>
		public bool DoesGameActionMeetCondition(GameAction gameAction, ActionTiming timing, ref int? numberOfTimesConditionIsMet, HeroCardController hero)
		{
			var doesGameActionMeetCondition = false;

			switch (this.ConditionType)
			{
				case ConditionType.DieValuesRolled:
					if (gameAction is RollDiceAction && this.IfDieCombos != null && timing == ActionTiming.After)
					{
						// Counts rolled dice that have a value and match any IfDieCombos. If two
						// of three rolled dice match, the condition is met with a count of 2.
						var numberOfDiceInExcessOfDieCombos = (gameAction as RollDiceAction).DiceBeingRolled.Where(d => d.HasCurrentValue && this.IfDieCombos.Any(dc => dc.DoesMatchDie(d))).Count();

						if (numberOfDiceInExcessOfDieCombos > 0)
						{
							numberOfTimesConditionIsMet = numberOfDiceInExcessOfDieCombos;
							doesGameActionMeetCondition = true;
						}
					}
					break;
				case ConditionType.SkillUsed:
					// SkillUsed fires before the skill action, not after.
					if ((gameAction is UseSkillAction) && timing == ActionTiming.Before)
					{
						doesGameActionMeetCondition = true;
					}
					break;
				case ConditionType.StartOfFloor:
				case ConditionType.BeforeEncounter:
				case ConditionType.AnyBoxesEmpty:
				case ConditionType.StartOfTurn:
				case ConditionType.StartOfEncounter:
				case ConditionType.EndOfRound:
				case ConditionType.StartOfRound:
					// Each state-type condition fires after a change into its own state.
					// AnyBoxesEmpty matches none of these checks and can fire only in the Before
					// branch.
					if (gameAction is ChangeStateAction)
					{
						var changeStateAction = gameAction as ChangeStateAction;
						if (timing == ActionTiming.After)
						{
							if (DoConditionTypeAndStateTypeMatch(ConditionType.BeforeEncounter, changeStateAction, StateType.BeforeEncounter))
							{
								doesGameActionMeetCondition = true;
							}
							else if (DoConditionTypeAndStateTypeMatch(ConditionType.StartOfEncounter, changeStateAction, StateType.StartOfEncounter))
							{
								doesGameActionMeetCondition = true;
							}
							else if (DoConditionTypeAndStateTypeMatch(ConditionType.StartOfFloor, changeStateAction, StateType.StartOfFloor))
							{
								doesGameActionMeetCondition = true;
							}
							else if (DoConditionTypeAndStateTypeMatch(ConditionType.StartOfTurn, changeStateAction, StateType.StartOfTurn))
							{
								doesGameActionMeetCondition = true;
							}
							else if (DoConditionTypeAndStateTypeMatch(ConditionType.EndOfRound, changeStateAction, StateType.EndOfRound))
							{
								doesGameActionMeetCondition = true;
							}
							else if (DoConditionTypeAndStateTypeMatch(ConditionType.StartOfRound, changeStateAction, StateType.StartOfRound))
							{
								doesGameActionMeetCondition = true;
							}
						}
						else if (timing == ActionTiming.Before)
						{
							// Fires before the move to SufferConsequences while some box is still
							// uncovered.
							if (IsConditionType(ConditionType.AnyBoxesEmpty) && changeStateAction.ToStateController.IsStateType(StateType.SufferConsequences) && AreAnyBoxesEmpty())
							{
								doesGameActionMeetCondition = true;
							}
						}
					}
					break;
				case ConditionType.Descend:
					// Descend, AfterRolling, Explore, GainItemAsLoot and ConvertToHeroicDie each
					// fire after their action with no further check.
					if (gameAction is DescendAction && timing == ActionTiming.After)
					{
						doesGameActionMeetCondition = true;
					}
					break;
				case ConditionType.AfterRolling:
					if (gameAction is RollDiceAction && timing == ActionTiming.After)
					{
						doesGameActionMeetCondition = true;
					}
					break;
				case ConditionType.Explore:
					if (gameAction is ExploreAction && timing == ActionTiming.After)
					{
						doesGameActionMeetCondition = true;
					}
					break;
				case ConditionType.FirstTimeEachSkullCovered:
					if (gameAction is MoveDieAction)
					{
						var moveDieAction = gameAction as MoveDieAction;
						// Timing is not checked. The condition is met while that skull box's
						// placement count this turn or round is at most 1.
						if (moveDieAction.IsPlacingDieInChallengeBox && moveDieAction.ToLocationController is ChallengeBoxController challengeBox && challengeBox.HasSkulls)
						{
							doesGameActionMeetCondition = GameController.GetNumberOfTimesDieHasBeenPlacedInChallengeBoxThisTurnOrRound(challengeBox) <= 1;
						}
					}
					break;
				case ConditionType.UsePotion:
					if (gameAction is UsePotionAction)
					{
						var usePotionAction = gameAction as UsePotionAction;
						if (usePotionAction.HeroUsingPotion == hero || hero == null)
						{
							doesGameActionMeetCondition = true;
						}
					}
					break;
				case ConditionType.GainItemAsLoot:
					if (gameAction is GainItemAction && timing == ActionTiming.After)
					{
						doesGameActionMeetCondition = true;
					}
					break;
				case ConditionType.GainPotionToken:
					if (gameAction is AdjustPotionTokensAction && timing == ActionTiming.After)
					{
						var adjustPotionTokensAction = (AdjustPotionTokensAction)gameAction;
						// Only positive adjustments that are not placed on a heroic feat count.
						if (adjustPotionTokensAction.AdjustOnHeroicFeatController == null && adjustPotionTokensAction.PotionTokensAdjustment > 0)
						{
							doesGameActionMeetCondition = true;
						}
					}
					break;
				case ConditionType.ReplaceItem:
					if (gameAction is GainExperiencePointsAction && timing == ActionTiming.After)
					{
						var gainExperiencePointsAction = gameAction as GainExperiencePointsAction;
						// Only experience from converting an item that is flagged as a replacement
						// counts.
						if (gainExperiencePointsAction.GainExperiencePointsReason == GainExperiencePointsReason.ConvertingItemToExperience && gainExperiencePointsAction.IsReplacement)
						{
							doesGameActionMeetCondition = true;
						}
					}
					break;
				case ConditionType.AutoPotion:
					if (gameAction is TakeDamageAction && timing == ActionTiming.After)
					{
						var takeDamageAction = gameAction as TakeDamageAction;
						// Fires after damage leaves a hero about to collapse.
						if (takeDamageAction.HeroTakingDamage != null && GameController.IsHeroAboutToCollapse(takeDamageAction.HeroTakingDamage))
						{
							doesGameActionMeetCondition = true;
						}
					}
					break;
				case ConditionType.SpendPotionToken:
					// Any decrease in potion tokens counts; the heroic feat is not checked.
					if (gameAction is AdjustPotionTokensAction && timing == ActionTiming.After && (gameAction as AdjustPotionTokensAction).PotionTokensAdjustment < 0)
					{
						doesGameActionMeetCondition = true;
					}
					break;
				case ConditionType.ConvertToHeroicDie:
					if (gameAction is ConvertDiceToHeroicDieAction && timing == ActionTiming.After)
					{
						doesGameActionMeetCondition = true;
					}
					break;
				default:
					// Unsupported types log a warning and leave the result false before inversion.
					Log.Warning($"{nameof(Condition)}.{nameof(DoesGameActionMeetCondition)}() does not support ConditionType: {ConditionType}");
					break;
			}

			// Unlike IsConditionMet, inversion here applies to the result of every type.
			if (InverseCondition)
			{
				doesGameActionMeetCondition = !doesGameActionMeetCondition;
			}

			return doesGameActionMeetCondition;
		}

		/// <summary>
		/// False when the current challenge has no active boxes.
		/// </summary>
		private bool AreAnyBoxesEmpty()
		{
			return ActiveChallengeBoxesForCurrentChallenge.Any(cbc => !cbc.IsFullyCovered);
		}

		private bool DoConditionTypeAndStateTypeMatch(ConditionType conditionType, ChangeStateAction change, StateType stateType)
		{
			return IsConditionType(conditionType) && change.ToStateController.IsStateType(stateType);
		}

		private bool IsConditionType(ConditionType type)
		{
			return this.ConditionType == type;
		}

		/// <summary>
		/// Sixteen types count as passive. BossFight, ChooseDungeonOption, ReplaceItem, AutoPotion,
		/// SpendPotionToken, ConvertToHeroicDie and any other type report false.
		/// </summary>
		public bool IsPassive()
		{
			switch (this.ConditionType)
            {
				case ConditionType.DieValuesRolled:
				case ConditionType.StartOfFloor:
				case ConditionType.BeforeEncounter:
				case ConditionType.AnyBoxesEmpty:
				case ConditionType.SkillUsed:
				case ConditionType.StartOfTurn:
				case ConditionType.Descend:
				case ConditionType.AfterRolling:
				case ConditionType.Explore:
				case ConditionType.FirstTimeEachSkullCovered:
				case ConditionType.StartOfEncounter:
				case ConditionType.EndOfRound:
				case ConditionType.UsePotion:
				case ConditionType.StartOfRound:
				case ConditionType.GainItemAsLoot:
				case ConditionType.GainPotionToken:
					return true;
				default:
					return false;
			}
		}

		public override string ToString()
		{
			return $"[Condition: ConditionType={this.ConditionType} InverseCondition={InverseCondition}]";
		}
	}
}
