namespace Handelabra.OneDeckDungeon.Engine
{
	/// <summary>
	/// An enumeration of every reason a player has to pick a number.
	/// </summary>
	public enum SelectNumberReason
    {
		/// <summary>
		/// The face value of a die.
		/// </summary>
        DieValue,
        /// <summary>
        /// DieValueToReroll takes value one because it follows DieValue.
        /// </summary>
        DieValueToReroll
    }
}
