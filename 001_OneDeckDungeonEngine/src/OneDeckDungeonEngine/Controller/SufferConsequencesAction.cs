using System;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	/// <summary>
	/// Applies the wounds, time and, in forest-of-shadows mode, poison from the current encounter's
	/// consequences. The amounts are previewed at construction, then adjusted through the Adjust
	/// methods. DoAction asks GameController for final adjustments and continues in
	/// SufferConsequencesResponse. That method journals the uncovered boxes and deals the damage,
	/// and SpendTimeResponse then spends time and applies poison. Response is invoked once at the
	/// end of the chain, after poison when poison is applied.
	/// </summary>
	public class SufferConsequencesAction : GameAction
	{
		/// <summary>
		/// Base amounts before adjustment. The public properties add the matching adjustment and
		/// clamp the sum at 0; for example, base 3 with adjustment -5 reads as 0.
		/// </summary>
		private int _woundsConsequences;
		private int _timeConsequences;
		private int _poisonConsequences;
		public Action<SufferConsequencesAction> Response;

		public IEnumerable<ChallengeBoxController> ChallengeBoxesCausingConsequences { get; private set; }
		public int OriginalWoundConsequences { get; private set; }
		public int OriginalTimeConsequences { get; private set; }
		public int OriginalPoisonConsequences { get; private set; }
		public int WoundConsequences { get { return Math.Max(0, _woundsConsequences + WoundAdjustments); } }
		public int TimeConsequences { get { return Math.Max(0, _timeConsequences + TimeAdjustments); } }
		public int PoisonConsequences { get { return Math.Max(0, _poisonConsequences + PoisonAdjustments); } }
		public int StairsWounds { get; private set; }
		public IEnumerable<TakeDamageAction> TakeDamageActions { get; private set; }
		public SpendTimeAction SpendTimeAction { get; private set; }
		public int WoundAdjustments { get; private set; }
		public int TimeAdjustments { get; private set; }
		public int PoisonAdjustments { get; private set; }

		public SufferConsequencesAction(GameController gameController, Game game,
			BaseController source, Action<SufferConsequencesAction> response)
			:base(gameController, game, source)
		{
			var preview = GameController.GetCurrentConsequences(false);
			ChallengeBoxesCausingConsequences = preview.ChallengeBoxControllers;
			_woundsConsequences = preview.TotalWoundsFromBoxesAndEffects;
			// Adjustments are still zero at this point, so the Original values are the clamped
			// preview amounts.
			OriginalWoundConsequences = WoundConsequences;
			_timeConsequences = preview.TotalTimeFromBoxesAndEffects;
			OriginalTimeConsequences = TimeConsequences;
			_poisonConsequences = preview.TotalPoisonFromBoxesAndEffects;
			OriginalPoisonConsequences = PoisonConsequences;
			StairsWounds = 0;

			Response = response;
		}

		public override void DoAction()
		{
			// SufferConsequencesResponse runs only when GameController invokes the callback.
			GameController.GetFinalSufferConsequenceAdjustments(this, SufferConsequencesResponse);
		}

		private void SufferConsequencesResponse() {
			if (CurrentEncounterCardController != null) {
				var encounter = FindEncounterCard(CurrentEncounterCardController);

				if (encounter != null) {
					IEnumerable<ChallengeBox> challengeBoxes = ChallengeBoxesCausingConsequences
						.Where((cbc) => {
							return !cbc.IsFullyCovered;
						})
						.Select((cbc) => {
							return (ChallengeBox)cbc.BaseModel;
						});
					Journal.RecordSufferConsequencesJournalEntry(Game, encounter, challengeBoxes);
				} else {
					Log.Warning("Could not record SufferConsequencesJournalEntry because the encounter was null!");
				}
			}

			if (WoundConsequences > 0) {
				TakeDamageActions = TakeDamage(WoundConsequences, TakeDamageReason.SufferingConsequences, null, SpendTimeResponse);
			} else {
				// With no damage, the time step runs directly with null, so the wound total is
				// left unchanged.
				SpendTimeResponse(null);
			}
		}

		private void SpendTimeResponse(IEnumerable<TakeDamageAction> actions) {
			bool passPerilResponse = true;

			// Only suffer the remaining consequences if every hero will survive the damage.
			if (HeroCardControllers.All((h) => WillHeroSurviveDamage(h))) {
				var timeConsequencesResult = SpendTime(TimeConsequences, SpendTimeReason.SufferingConsequences, null);
				SpendTimeAction = timeConsequencesResult.Where((ga) => ga is SpendTimeAction).Select((ga) => ga as SpendTimeAction).FirstOrDefault();
				if (actions != null) {
					// Back-computes the base so that base plus adjustment equals the damage
					// actually dealt. For example, 2 dealt with adjustment -1 gives base 3, so
					// WoundConsequences reads 2.
					_woundsConsequences = actions.Select((a) => a.AmountOfDamage).Sum() - WoundAdjustments;
				}

				if (SpendTimeAction != null) {
					_timeConsequences = SpendTimeAction.AmountOfTimeBeingSpent - TimeAdjustments;
				} else {
					// With no time spent, the base is set so that TimeConsequences reads 0.
					_timeConsequences = -TimeAdjustments;
				}

				// Only suffer poison consequences if party is in the forest of shadows.
				if (IsForestOfShadowsMode) {
					// In this mode Response is called from the poison callback or the branches
					// below, so the final call is skipped to avoid calling it twice.
					passPerilResponse = false;

					if (PoisonConsequences > 0) {
						AdjustPoisonTokensOnHero(null, PoisonConsequences, MovePoisonTokensReason.SufferingConsequences, (a) => {
							if (Response != null) {
								Response(this);
							}
						});
					} else if (Response != null) {
						Response(this);
					}
				}
			}

			// When any hero would not survive, time and poison are skipped, but Response is still
			// called once here.
			if (passPerilResponse && Response != null) {
				Response(this);
			}
		}

		/// <summary>
		/// Accumulates separately and does not change WoundConsequences in this class.
		/// </summary>
		public void AddStairsWounds(int amount) {
			StairsWounds += amount;
		}

		/// <summary>
		/// Adjustments accumulate, can be negative, and take effect through the clamped properties.
		/// </summary>
		public void AdjustWoundsConsequence (int amount)
		{
			WoundAdjustments += amount;
		}

		public void AdjustTimeConsequence (int amount)
		{
			TimeAdjustments += amount;
		}

		public void AdjustPoisonConsequence (int amount)
		{
			PoisonAdjustments += amount;
		}

		public override string ToFriendlyString ()
		{
			// Exactly 1 gets the singular form; 0 and larger amounts use "wounds".
			string wounds = WoundConsequences == 1 ? "1 wound" : WoundConsequences + " wounds";
			string time = TimeConsequences == 1 ? "1 time" : TimeConsequences + " time";
			List<string> consequences = new string[]{ wounds, time }.ToList();

			if (IsForestOfShadowsMode) {
				string poison = PoisonConsequences == 1 ? "1 poison" : PoisonConsequences + " poison";
				consequences.Add(poison);
			}
			
			return "Party suffered " + consequences.ToCommaList(true) + " from uncovered challenge boxes: " +
				ChallengeBoxesCausingConsequences.Select((cbc) => cbc.Title).ToCommaList();
		}
	}
}
