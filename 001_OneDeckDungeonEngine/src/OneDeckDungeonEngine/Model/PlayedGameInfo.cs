/*
 * Records a finished game as plain values: game number, hero and dungeon identifiers, ending
 * result, difficulty, checkmarks earned and a checkbox color, all fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	/// <summary>
	/// Contains information that is stored after a game is over, namely
	/// the difficulty, ending result, heroes, and dungeon.
	/// </summary>
	[Serializable]
	public class PlayedGameInfo
	{
		#region Fields

		/// <summary>
		/// Only identifiers are kept here, not the hero card objects themselves.
		/// </summary>
		private List<string> _heroCardIdentifiers;

		#endregion
		
		#region Model Properties

		public int GameNumber { get; private set; }

		public IEnumerable<string> HeroCardIdentifiers
		{
			get
			{
				return _heroCardIdentifiers;
			}
		}

		public string DungeonIdentifier { get; private set; }

		public EndingResult EndingResult { get; private set; }

		public Difficulty Difficulty { get; private set; }

		public int CheckmarksEarned { get; private set; }

		public CheckboxColor CheckboxColor { get; private set; }

		#endregion Model Properties

		#region Constructors

		public PlayedGameInfo(int gameNumber, DungeonCard dungeonCard, IEnumerable<HeroCard> heroCards, EndingResult endingResult, Difficulty difficulty,
		                int checkmarksEarned, CheckboxColor checkboxColor)
		{
			GameNumber = gameNumber;
			// The identifiers are copied into a new list at once, so later changes to the passed
			// hero sequence do not alter this record. A null heroCards or dungeonCard throws here.
			_heroCardIdentifiers = heroCards.Select(hc => hc.Identifier).ToList();
			DungeonIdentifier = dungeonCard.Identifier;
			EndingResult = endingResult;
			Difficulty = difficulty;
			CheckmarksEarned = checkmarksEarned;
			CheckboxColor = checkboxColor;
		}

		#endregion Constructors
	}
}
