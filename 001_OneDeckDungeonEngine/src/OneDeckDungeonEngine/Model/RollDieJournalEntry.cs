/*
 * Journal entry recording one die roll: the hero who rolled, the die, and the value the die showed
 * after rolling, all set once in the constructor.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	[Serializable]
	public class RollDieJournalEntry : JournalEntry
	{
		#region Model Properties

		public HeroCard HeroThatRolledDie { get; private set; }

		public Die DieRolled { get; private set; }

		public int DieValueAfterRoll { get; private set; }

		#endregion Model Properties

		#region Constructors

		public RollDieJournalEntry(Game game, HeroCard heroRollingDie, Die dieRolled, int valueAfterRoll)
			: base(game)
		{
			HeroThatRolledDie = heroRollingDie;
			DieRolled = dieRolled;
			DieValueAfterRoll = valueAfterRoll;
		}

		#endregion Constructors
	}
}
