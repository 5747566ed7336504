/*
 * Grants experience by moving an encounter card into the current level's experience pile, then
 * records the party's resulting total. The reason given at construction only drives the Is* flags
 * and the wording of ToFriendlyString.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class GainExperiencePointsAction : GameAction
	{
		public EncounterCardController EncounterCardWithExperiencePoints { get; private set; }
		/// <summary>
		/// Read live from the card, not captured at construction.
		/// </summary>
		public int ExperiencePoints { get { return EncounterCardWithExperiencePoints.ExperiencePoints; } }
		public GainExperiencePointsReason GainExperiencePointsReason { get; private set; }
		public bool IsClaimingLootAsExperience { get { return GainExperiencePointsReason == GainExperiencePointsReason.ClaimingLootAsExperience; } }
		public bool IsConvertingItemToExperience { get { return GainExperiencePointsReason == GainExperiencePointsReason.ConvertingItemToExperience; } }
		public bool IsConvertingSkillToExperience { get { return GainExperiencePointsReason == GainExperiencePointsReason.ConvertingSkillToExperience; } }
		/// <summary>
		/// Stays null until DoAction runs.
		/// </summary>
		public int? CurrentExperiencePointsAfterAction { get; private set; }
		public bool IsReplacement { get; private set; }

		public GainExperiencePointsAction(GameController gameController, Game game, BaseController source,
			EncounterCardController itemCard, GainExperiencePointsReason reason, 
			bool isReplacement, Action<GameAction> response)
			:base(gameController, game, source)
		{
			EncounterCardWithExperiencePoints = itemCard;
			GainExperiencePointsReason = reason;
			IsReplacement = isReplacement;
			AddResponse(response);
		}

		public override void DoAction()
		{
			// The card itself becomes experience, since moving it into ExperienceLocation is all
			// the gain does.
			MoveCard(EncounterCardWithExperiencePoints, CurrentLevelController.ExperienceLocation);

			// Snapshot taken right after the move, so it includes this card's points.
			CurrentExperiencePointsAfterAction = CurrentExperiencePoints;
		}

		public override string ToFriendlyString()
		{
			string experience = "experience points!";

			if (IsConvertingItemToExperience) {
				experience = "experience points by converting item \"" + EncounterCardWithExperiencePoints.Title + "\" to XP.";
			}

			if (IsConvertingSkillToExperience) {
				experience = "experience points by converting skill \"" + EncounterCardWithExperiencePoints.Title + "\" to XP.";
			}

			// Read when the text is built, so it shows the level's total at that moment, which can
			// differ from CurrentExperiencePointsAfterAction.
			string total = " (Total: " + CurrentLevelController.CurrentLevelExperiencePoints + ")";

			return "The party gained " + ExperiencePoints + " " + experience + total;
		}
	}
}
