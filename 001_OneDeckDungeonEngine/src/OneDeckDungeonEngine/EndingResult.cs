namespace Handelabra.OneDeckDungeon.Engine
{
	/// <summary>
	/// An enumeration of every way that a game can end.
	/// </summary>
	public enum EndingResult 
    {
		/// <summary>
		/// The boss was defeated by the heroes.
		/// </summary>
        WinBossDefeated,

        /// <summary>
		/// The heroes were defeated by the boss.
		/// </summary>
		LoseHeroesDefeated,
    }
}
