namespace Handelabra.OneDeckDungeon.Engine
{
	/// <summary>
	/// An enumeration of effect priorities, in descending order.
	/// </summary>
	public enum EffectPriority
    {
	    /// <summary>
		/// The highest priority.
		/// </summary>
        Highest,

	    /// <summary>
		/// A high priority.
		/// </summary>
        High,

		/// <summary>
		/// A medium priority.
		/// </summary>
		Medium,

		/// <summary>
		/// A low priority.
		/// </summary>
		Low,

		/// <summary>
		/// The lowest priority.
		/// </summary>
		Lowest,
	};
}
