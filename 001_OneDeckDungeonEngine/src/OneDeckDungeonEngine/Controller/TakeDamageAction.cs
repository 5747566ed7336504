/*
 * Deals wounds to either a hero or a boss, chosen by which constructor was used. The amount is
 * clamped to at least zero while the raw request is kept. DoAction adjusts the target's model and
 * journals any positive amount, then snapshots the target's health so later readers see the
 * result.
 */
using System;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class TakeDamageAction : GameAction
	{
		public HeroCardController HeroTakingDamage { get; private set; }
		public BossController BossTakingDamage { get; private set; }
		public int OriginalAmountOfDamage { get; private set; }
		public int AmountOfDamage { get; private set; }
		public TakeDamageReason TakeDamageReason { get; private set; }
		/// <summary>
		/// True when created by a SufferConsequencesAction or given that reason, so either path
		/// counts.
		/// </summary>
		public bool IsSufferingConsequences {
			get {
				return this.Source is SufferConsequencesAction
					|| this.TakeDamageReason == TakeDamageReason.SufferingConsequences;
			}
		}
		/// <summary>
		/// Only the snapshot for the damaged side is set, and only after DoAction; the other stays
		/// null.
		/// </summary>
		public int? HeroCurrentHealthAfterAction { get; private set; }
		public int? BossCurrentHealthAfterAction { get; private set; }

		public TakeDamageAction(GameController gameController, Game game,
			BaseController source, HeroCardController hero, int amountOfDamage, TakeDamageReason reason)
			:base(gameController, game, source)
		{
			HeroTakingDamage = hero;
			OriginalAmountOfDamage = amountOfDamage;
			// A negative request is kept in OriginalAmountOfDamage but clamped here. For example,
			// -2 gives Original -2 and AmountOfDamage 0.
			SetAmountOfDamage(amountOfDamage);
			TakeDamageReason = reason;
		}

		public TakeDamageAction(GameController gameController, Game game,
			BaseController source, BossController boss, int amountOfDamage, TakeDamageReason reason)
			:base(gameController, game, source)
		{
			BossTakingDamage = boss;
			OriginalAmountOfDamage = amountOfDamage;
			SetAmountOfDamage(amountOfDamage);
			TakeDamageReason = reason;
		}

		public override void DoAction()
		{
			// Each constructor sets only one target, so at most one branch runs.
			if (HeroTakingDamage != null) {
				var model = FindHeroCard(HeroTakingDamage);

				if (model != null) {
					// Wounds are adjusted even when the amount is 0, but only a positive amount is
					// journaled.
					model.AdjustWounds(AmountOfDamage);

					if (AmountOfDamage > 0) {
						Journal.RecordTakeDamageJournalEntry(Game, model, AmountOfDamage, TakeDamageReason);
					}
				} else {
					Log.Error("TakeDamageAction could not find the hero's Model object!: " + HeroTakingDamage);
				}
			} else if (BossTakingDamage != null) {
				// Take damage on the boss.
				var model = FindBoss(BossTakingDamage);

				if (model != null) {
					model.AdjustWounds(AmountOfDamage);

					if (AmountOfDamage > 0) {
						Journal.RecordTakeDamageJournalEntry(Game, model, AmountOfDamage, TakeDamageReason);
					}
				} else {
					Log.Error("TakeDamageAction could not find the Model's Boss object!");
				}
			} else {
				Log.Warning("TakeDamageAction() occurred, but the HeroTakingDamage was null!");
			}

			if (HeroTakingDamage != null) {
				HeroCurrentHealthAfterAction = HeroTakingDamage.CurrentHealth;
			} else if (BossTakingDamage != null) {
				BossCurrentHealthAfterAction = BossTakingDamage.CurrentHealth;
			}
		}

		public override string ToFriendlyString()
		{
			// Exactly 1 uses "wound"; every other amount, including 0, uses "wounds".
			string damage = AmountOfDamage == 1 ? "wound" : "wounds";
			TakeDamageReason reason = TakeDamageReason;

			if (HeroTakingDamage != null) {
				return $"{HeroTakingDamage.Title} took {AmountOfDamage} {damage} {reason}; health is now {HeroTakingDamage.CurrentHealth}.";
			} else if (BossTakingDamage != null) {
				return $"{BossTakingDamage.Title} took {AmountOfDamage} {damage} {reason}; health is now {BossTakingDamage.CurrentHealth}.";	
			} else {
				return "TakeDamageAction couldn't do anything because both the Hero and Boss were null!";
			}
		}

		public void AdjustDamageAmount(int adjustment)
		{
			// Clamping happens after each adjustment, so order matters. For example, 3 then -5
			// gives 0, and a later +2 gives 2, not 0.
			AmountOfDamage += adjustment;
			AmountOfDamage = Math.Max(0, AmountOfDamage);
		}

		public void SetAmountOfDamage(int amountOfDamage)
		{
			// Replaces any earlier adjustments, clamping at 0. OriginalAmountOfDamage is left
			// unchanged.
			AmountOfDamage = Math.Max(0, amountOfDamage);
		}

		public override string ToString()
		{
			string heroName = HeroTakingDamage != null ? HeroTakingDamage.Title : "Null";
			string bossName = BossTakingDamage != null ? BossTakingDamage.Title : "Null";

			return string.Format("[TakeDamageAction: HeroTakingDamage={0}, OriginalAmountOfDamage={1}, AmountOfDamage={2}, TakeDamageReason={3}, IsSufferingConsequences={4}, BossTakingDamage={5}]", heroName, OriginalAmountOfDamage, AmountOfDamage, TakeDamageReason, IsSufferingConsequences, bossName);
		}
	}
}
