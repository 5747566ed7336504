namespace Handelabra.OneDeckDungeon.Engine
{
	/// <summary>
	/// An enumeration of the format of a game text.
	/// e.g. (Exactly = "say {number}"), (UpTo = "up to {number}"), (Between = "between {lowvalue} and {highvalue}")
	/// </summary>
	public enum NumberType
    {
		/// <summary>
		/// Specifies the exact calue of the intended card(s).
		/// </summary>
        Exactly,

		/// <summary>
		/// Specifies a range between 0 and the value of the intended card(s).
		/// </summary>
        UpTo,

		/// <summary>
		/// Specifies every of the intended cards.
		/// </summary>
        All,

		/// <summary>
		/// Undefined property.
		/// </summary>
        Any,

		/// <summary>
		/// Spexifies a range between two cards.
		/// </summary>
        Between,

        /// <summary>
        /// Dynamic is the last member, so adding members after it leaves earlier values unchanged.
        /// </summary>
        Dynamic,
    }
}
