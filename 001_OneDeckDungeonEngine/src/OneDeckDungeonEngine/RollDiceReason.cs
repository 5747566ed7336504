namespace Handelabra.OneDeckDungeon.Engine
{
	/// <summary>
	/// An enumeration of every reason dice can be rolled.
	/// </summary>
	public enum RollDiceReason
    {
		/// <summary>
		/// When roll dice state occurs.
		/// </summary>
        RollDiceState,

		/// <summary>
		/// When a player chooses to reroll dice.
		/// </summary>
        RerollDice,

		/// <summary>
		/// When a player rolls to resist poison.
		/// </summary>
        ResistPoison,

		/// <summary>
		/// On a heroic feat.
		/// </summary>
        HeroicFeat,

		/// <summary>
		/// During an effect, for example an encounter card adds a unique effect.
		/// </summary>
        Effect,
    }
}
