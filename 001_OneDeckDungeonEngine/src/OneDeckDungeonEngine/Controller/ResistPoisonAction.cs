/*
 * Game action for the party's roll against poison. DoAction combines the clamped die roll, the
 * leaves bonus and the accumulated effect adjustments into a total. AfterAction compares that
 * total with the number of poison tokens on the heroes and records success. It then removes a
 * token, deals 2 damage on a failure, or both.
 */
using System;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class ResistPoisonAction : GameAction
	{
		public int? InitialDieRoll { get; private set; }
		public int AdjustmentsFromOpenDoorsWithLeaves { get; private set; }
		public int EffectAdjustments { get; private set; }
		public int? FinalResistPoisonRollAfterAction { get; private set; }
		public bool AutoSucceed { get; private set; }
		public bool? DidSuccessfullyResistPoison { get; private set; }

		public ResistPoisonAction(GameController gameController, Game game, BaseController source, int? initialDieRoll, int adjustmentsFromLeaves, bool autoSucceed = false)
			: base(gameController, game, source)
		{
			this.InitialDieRoll = initialDieRoll;
			this.AutoSucceed = autoSucceed;
			this.AdjustmentsFromOpenDoorsWithLeaves = adjustmentsFromLeaves;
		}

		public override void DoAction()
		{
			// Negative rolls are clamped to 0 before the bonuses are added, and adjustments added
			// through AddAdjustment after this runs are not in the total; e.g. a roll of 3 with +1
			// from leaves and -1 from adjustments gives 3.
			if (this.InitialDieRoll != null)
				this.FinalResistPoisonRollAfterAction = Math.Max(0, InitialDieRoll.Value) + AdjustmentsFromOpenDoorsWithLeaves + EffectAdjustments;
		}

		protected override void AfterAction()
		{
			var numberOfPoisonTokens = this.NumberOfPoisonTokensOnHeroCardControllers;
			this.DidSuccessfullyResistPoison = false;
			// Success needs a total strictly greater than the token count, so a total of 3 against
			// 3 tokens fails; AutoSucceed passes whatever the roll.
			if (this.AutoSucceed || (this.FinalResistPoisonRollAfterAction != null && FinalResistPoisonRollAfterAction.Value > numberOfPoisonTokens))
			{
				this.DidSuccessfullyResistPoison = true;
			}

			// When a token is removed, a failure damages the hero the token came from once the
			// removal responds. Otherwise a failed roll damages the only poisoned hero directly,
			// or lets the player choose among the poisoned heroes.
			if (this.ShouldRemovePoisonTokenWhenResistingPoison(DidSuccessfullyResistPoison.Value))
			{
				AdjustPoisonTokensOnHero(null, -1, MovePoisonTokensReason.ResistingPoison, movePoisonAction => CheckForWoundsResponse(movePoisonAction.FirstOrDefault(), DidSuccessfullyResistPoison.Value));
			}
			else if (!this.DidSuccessfullyResistPoison.Value && HeroCardControllers.Where(hcc => hcc.NumberOfPoisonTokens > 0).Count() == 1)
			{
				TakeDamage(2, TakeDamageReason.FailedPoisonRoll, HeroCardControllers.Where(hcc => hcc.NumberOfPoisonTokens > 0).First(), null);
			}
			else if (!this.DidSuccessfullyResistPoison.Value)
			{
				ActivateSelectCard(HeroCardControllers.Where(hcc => hcc.NumberOfPoisonTokens > 0).Select(hcc => (CardController)hcc), SelectCardsReason.HeroToTakeTwoDamage, selectCardActivation => TakeDamage(2, TakeDamageReason.FailedPoisonRoll, selectCardActivation.SelectedCard.ToHero()), null, null, true);
			}
		}

		private void CheckForWoundsResponse(MovePoisonTokensAction action, bool successful)
		{
			// No damage is dealt if the removal produced no action or its source location has no
			// owning hero.
			if (!successful && action != null && action.FromLocationController.OwnerHeroCardController != null)
			{
				TakeDamage(2, TakeDamageReason.FailedPoisonRoll, action.FromLocationController.OwnerHeroCardController, null);
			}
		}

		public void AddAdjustment(int adjustment)
		{
			this.EffectAdjustments += adjustment;
		}

		public override string ToFriendlyString()
		{
			if (this.AutoSucceed)
				return "The party automatically succeeds resisting poison!";
			var rollText = this.FinalResistPoisonRollAfterAction == null ? "." : " for a total of " + FinalResistPoisonRollAfterAction + ".";
			return "The party rolled " + InitialDieRoll + " on the poison die, got +" + AdjustmentsFromOpenDoorsWithLeaves + " from leaves, and got " + this.EffectAdjustments + " from adjustments" + rollText;
		}
	}
}
