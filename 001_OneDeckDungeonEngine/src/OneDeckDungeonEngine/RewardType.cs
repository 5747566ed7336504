namespace Handelabra.OneDeckDungeon.Engine
{
	/// <summary>
	/// An enumeration of every reward a character can take.
	/// </summary>
    public enum RewardType
    {
		/// <summary>
		/// A skill reward that a character can take.
		/// </summary>
        Skill,

		/// <summary>
		/// A potion reward that a character can take.
		/// </summary>
        Potion,
    }
}
