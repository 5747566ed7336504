namespace Handelabra.OneDeckDungeon.Engine
{
	/// <summary>
	/// An enumeration of every reason a character can gain experience points.
	/// </summary>
    public enum GainExperiencePointsReason
    {
		/// <summary>
		/// Claiming loot as experience (e.g. dragon disciple)
		/// </summary>
        ClaimingLootAsExperience,

		/// <summary>
		/// Converting an item to experience (e.g. dragon hoard).
		/// </summary>
        ConvertingItemToExperience,

		/// <summary>
		/// Converting a skill to experience.
		/// </summary>
        ConvertingSkillToExperience,

		/// <summary>
		/// Gaining experience at standard difficulty.
		/// </summary>
        StandardDifficulty,
    }
}
