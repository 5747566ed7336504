/*
 * The main placement step. On entry, each pooled die's first value is journaled against the
 * current challenge. A missing challenge or a die without a value logs a warning instead. RunState
 * offers challenge boxes, skills, conversion to a heroic die, and a Continue to finish placing.
 * Armor comes first. While any armor box is uncovered, non-armor boxes are activated without the
 * active rule, and AfterAction keeps their activations disabled. Once every armor box is covered,
 * AfterAction enables them again.
 */
using System;
using System.Linq;
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class UseSkillsPlaceDiceStateController : StateController
	{
		#region Constructors

		public UseSkillsPlaceDiceStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion

        #region Implemented Abstract Methods

        public override void EnterState()
        {
            var dice = DiceInDicePools;
            if (CurrentChallengeController != null)
            {
                // A direct cast throws if the model is some other type, so the null check below
                // only guards against a missing model.
                var currentChallenge = (Challenge)CurrentChallengeController.BaseModel;
                if (currentChallenge != null)
                {
                    foreach (var die in dice)
                    {
                        if (die.HasCurrentValue)
                        {
                            Journal.RecordInitialDieRollJournalEntry(GameController.Game, die.OwnerHeroCard, die, die.CurrentValue.Value, currentChallenge);
                        }
                        else
                        {
                            Log.Warning("UseSkillPlaceDice.EnterState() wanted tried to record initial dice rolls, die had no value: " + die.ToFriendlyString());
                        }
                    }
                }
                else
                {
                    Log.Warning("UseSkillPlaceDice.EnterState() wanted tried to record initial dice rolls, but the model Challenge object was null.");
                }
            }
            else
            {
                Log.Warning("UseSkillPlaceDice.EnterState() wanted tried to record initial dice rolls, but the CurrentChallengeController was null.");
            }
        }

		public override void RunState(bool fromSavedGame)
		{
			ActivateChallengeBoxes();
			ActivateSkills();
			ActivateConvertDiceToHeroicDie();
			ActivateContinue(false, ContinueReason.FinishedPlacingDice);
		}

		private void ActivateChallengeBoxes()
		{
			var allChallenges = ActiveChallengeBoxesForCurrentChallenge;
			var availableArmorBoxes = allChallenges.Where(cbc => cbc.IsArmor && !cbc.IsFullyCovered);
			// One uncovered armor box is enough to force armor-first placement for the whole
			// challenge.
			var armorBoxesForced = false;

			if (availableArmorBoxes.Count() > 0)
			{
				armorBoxesForced = true;
			}

			foreach (var cbc in allChallenges)
			{
				var useActiveRule = true;

				// Example: with one uncovered armor box and two non-armor boxes, the armor box
				// gets the active rule and the other two do not; with no uncovered armor, all
				// three get it.
				if (armorBoxesForced && !cbc.IsArmor)
				{
					useActiveRule = false;
				}

				ActivateChallengeBox(cbc, useActiveRule);
			}
		}

		public override void AfterAction(GameAction action)
		{
			// Actions that only change which activations are enabled are skipped, so the enable
			// and disable calls below do not set this logic off again.
			if (!IsSetActivationEnabledAction(action))
			{
				if (!AreAllArmorBoxesCovered())
				{
					// Only non-armor box activations are switched; armor boxes stay as they are in
					// both branches.
					var enabled = FindActivations<ChallengeBoxActivation>(a => a.IsEnabled && !a.ChallengeBoxController.IsArmor).ToList();
					SetActivationsEnabled(enabled.Select(cba => cba), false, false);
				}
				else
				{
					var disabled = FindActivations<ChallengeBoxActivation>(a => !a.IsEnabled && !a.ChallengeBoxController.IsArmor).ToList();

					SetActivationsEnabled(disabled.Select(cba => cba), true, false);
				}
			}
		}

		public override StateController GetNextStateController()
		{
			return FindStateController(StateType.SufferConsequences);
		}

		public override string ToFriendlyString()
		{
			return "Heroes use skills and potions, and place their dice on the encounter card.";
		}

		#endregion
	}
}
