using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	/// <summary>
	/// A journal entry recording that a room was entered during the game.
	/// </summary>
	[Serializable]
	public class EnterRoomJournalEntry : JournalEntry
	{
		#region Model Properties

		/// <summary>
		/// This is the encounter that was entered.
		/// </summary>
		public EncounterCard RoomEntered { get; private set; }

		#endregion Model Properties

		#region Constructors

		/// <summary>
		/// Holds the encounter card object itself rather than an identifier, unlike PlayedGameInfo.
		/// </summary>
		public EnterRoomJournalEntry(Game game, EncounterCard roomEntered)
			: base(game)
		{
			RoomEntered = roomEntered;
		}

		#endregion Constructors
	}
}
