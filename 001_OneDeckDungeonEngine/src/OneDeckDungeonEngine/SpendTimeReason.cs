namespace Handelabra.OneDeckDungeon.Engine
{
	/// <summary>
	/// An enumeration of every reason that a player can spend time.
	/// </summary>
    public enum SpendTimeReason
    {
		/// <summary>
		/// Starting a new player turn.
		/// </summary>
        StartingTurn,

		/// <summary>
		/// Suffering consequences.
		/// </summary>
        SufferingConsequences,

		/// <summary>
		/// Performing a peril payment.
		/// </summary>
        PerilPayment,

		/// <summary>
		/// Performing a time consuming effect.
		/// </summary>
        Effect,
    }
}
