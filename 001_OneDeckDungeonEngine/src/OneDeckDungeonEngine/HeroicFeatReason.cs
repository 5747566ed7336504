namespace Handelabra.OneDeckDungeon.Engine
{
	/// <summary>
	/// An enumeration of every reason for a heroic feat.
	/// </summary>
	public enum HeroicFeatReason
    {
		/// <summary>
		/// During the heroic feat state.
		/// </summary>
        HeroicFeatState,

		/// <summary>
		/// Using a potion token.
		/// </summary>
        UsePotionToken,

		/// <summary>
		/// Adding a door to the door area of a dungeon.
		/// </summary>
        AddDoorToDoorArea,
    }
}
