/*
 * Journal entry recording damage dealt either to a hero or to a boss, with the amount and the
 * reason. Each constructor fills exactly one of the two targets and leaves the other null.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	[Serializable]
	public class TakeDamageJournalEntry : JournalEntry
	{
		#region Model Properties

		public HeroCard HeroThatTookDamage { get; private set; }

		public Boss BossThatTookDamage { get; private set; }

		public int AmountOfDamageTaken { get; private set; }

		/// <summary>
		/// Nullable, though both constructors always assign a value.
		/// </summary>
		public TakeDamageReason? Reason { get; private set; }

		#endregion Model Properties

		#region Constructors

		public TakeDamageJournalEntry(Game game, HeroCard heroThatTookDamage, int amountOfDamageTaken, TakeDamageReason reason)
			: base(game)
		{
			HeroThatTookDamage = heroThatTookDamage;
			AmountOfDamageTaken = amountOfDamageTaken;
			Reason = reason;
		}

		public TakeDamageJournalEntry(Game game, Boss bossThatTookDamage, int amountOfDamageTaken, TakeDamageReason reason)
			: base(game)
		{
			BossThatTookDamage = bossThatTookDamage;
			AmountOfDamageTaken = amountOfDamageTaken;
			Reason = reason;
		}

		#endregion Constructors

		#region ToString

		public override string ToString()
		{
			// The target that was not set prints as an empty string, so the side that took no
			// damage shows blank. Reason is not part of the text.
			string heroIdentifier = HeroThatTookDamage != null ? HeroThatTookDamage.Identifier : "";
			string bossIdentifier = BossThatTookDamage != null ? BossThatTookDamage.Identifier : "";
			return string.Format("[TakeDamageJournalEntry: HeroThatTookDamage={0}, BossThatTookDamage={1}, AmountOfDamageTaken={2}, TurnIndex={3}, RoundIndex={4}]", heroIdentifier, bossIdentifier, AmountOfDamageTaken, TurnIndex, RoundIndex);
		}

		#endregion
	}
}
