namespace Handelabra.OneDeckDungeon.Engine
{
	/// <summary>
	/// An enumeration of every item
	/// </summary>
	public enum Item
	{
		/// <summary>
		/// The strength item.
		/// </summary>
		Strength,

		/// <summary>
		/// The agility item.
		/// </summary>
		Agility, 

		/// <summary>
		/// The magic item.
		/// </summary>
		Magic, 
		
		/// <summary>
		/// The health item.
		/// </summary>
		Health,
	};
}
