using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine
{
    /// <summary>
    /// Interface for cards that are limited to certain encounter types.
    /// </summary>
    public interface ILimitEncounterTypes
    {
		string Title { get; }
		/// <summary>
		/// EncounterTypes lists the encounter types this card is limited to; Title names the card.
		/// </summary>
		IEnumerable<EncounterType> EncounterTypes { get; }
	    bool IsUsableInCombat { get; }
	    bool IsUsableInPeril { get; }
	    bool IsUsableInBossFight { get; }
		bool IsUsableInBossFightOnly { get; }
    }
}
