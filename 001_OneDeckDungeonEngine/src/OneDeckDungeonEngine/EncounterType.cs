namespace Handelabra.OneDeckDungeon.Engine
{
	/// <summary>
	/// An enumeration of every type of encounter.
	/// </summary>
    public enum EncounterType
    {
		/// <summary>
		/// A combat encounter.
		/// </summary>
        Combat,

		/// <summary>
		/// A peril encounter.
		/// </summary>
        Peril,

		/// <summary>
		/// An encounter that is not the boss.
		/// </summary>
        NotBoss,
    }
}
