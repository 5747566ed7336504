/*
 * Represents a dungeon card that holds its floors and boss, built from a DungeonCardDefinition,
 * and tracks which floor the party has reached. The definition is not serialized: on
 * deserialization it is fetched from DefinitionCache by Identifier, then pushed down to each floor
 * by position and to the boss. The Active properties use CurrentFloorNumber to expose the
 * challenge boxes of every floor reached so far.
 */
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	[System.Serializable]
	public class DungeonCard : Card
	{
		private List<DungeonFloor> _dungeonFloors;
		[System.NonSerialized]
		private DungeonCardDefinition _dungeonCardDefinition;

		public IEnumerable<DungeonFloor> DungeonFloors
		{
			get { return _dungeonFloors; }
		}

		public Boss Boss { get; private set; }
		public int CurrentFloorNumber { get; private set; }

		public DungeonDifficulty DungeonDifficulty
		{
			get { return _dungeonCardDefinition.DungeonDifficulty; }
		}

		public DungeonCardDefinition DungeonCardDefinition
		{
			get { return _dungeonCardDefinition; }
		}

		public override BaseDefinition Definition
		{
			get { return _dungeonCardDefinition; }
		}

		/// <summary>
		/// Includes every floor numbered up to the current one, so at floor 2 it returns the boxes
		/// of floors 1 and 2; the query is lazy and follows later floor changes.
		/// </summary>
		public IEnumerable<ChallengeBox> ActiveFoeChallengeBoxes
		{
			get
			{
				return DungeonFloors
					.Where(f => f.FloorNumber <= CurrentFloorNumber)
					.SelectMany(f => f.CombatChallengeBoxes);
			}
		}

		public IEnumerable<ChallengeBox> ActivePerilChallengeBoxes
		{
			get
			{
				return DungeonFloors
					.Where(f => f.FloorNumber <= CurrentFloorNumber)
					.SelectMany(f => f.PerilChallengeBoxes);
			}
		}

		public IEnumerable<ChallengeBox> ActiveChallengeBoxes
		{
			get
			{
				return DungeonFloors
					.Where(f => f.FloorNumber <= CurrentFloorNumber)
					.SelectMany(f =>
						f.CombatChallengeBoxes.Union(f.PerilChallengeBoxes));
			}
		}

		/// <summary>
		/// The definition is stored before the floors and boss are created, because both creation
		/// methods read it through DungeonCardDefinition; the floor starts at 1.
		/// </summary>
		public DungeonCard(DungeonCardDefinition definition)
			: base(CardType.Dungeon, definition.Identifier, definition.Title)
		{
			_dungeonCardDefinition = definition;
			CreateDungeonFloors ();
			CreateBoss ();
			CurrentFloorNumber = 1;
		}

		protected override void Deserialize()
		{
			// This must come first, because the loop and the boss update below read the definition
			// through the property.
			_dungeonCardDefinition = DefinitionCache.GetDungeonCardDefinition(Identifier);

			for (var i = 0; i < this.DungeonCardDefinition.DungeonFloorDefinitions.Count(); i++)
			{
				var dungeonFloorDefinition = this.DungeonCardDefinition.DungeonFloorDefinitions.ElementAt(i);
				this.DungeonFloors.ElementAt(i).SetDefinition(dungeonFloorDefinition);
			}

			if (this.Boss != null)
			{
				this.Boss.SetDefinition(_dungeonCardDefinition.BossDefinition);
			}
		}

		private void CreateDungeonFloors()
		{
			_dungeonFloors = new List<DungeonFloor>();
			foreach (var dungeonFloorDefinition in this.DungeonCardDefinition.DungeonFloorDefinitions) {
				var dungeonFloor = new DungeonFloor (dungeonFloorDefinition, this);
				_dungeonFloors.Add (dungeonFloor);
			}
		}

		private void CreateBoss()
		{
			this.Boss = new Boss (this.DungeonCardDefinition.BossDefinition, this);
		}

		public override string ToString ()
		{
			return string.Format ("[DungeonCard: Title={0}, DungeonFloors={1},\nBoss={2}]", Title, _dungeonFloors.ToCommaList(false, false, null, s => "\n" + s), Boss);
		}

		/// <summary>
		/// Caps the floor at 4; further calls do nothing.
		/// </summary>
		public void IncreaseDungeonFloor()
		{
			if (CurrentFloorNumber < 4)
			{
				CurrentFloorNumber++;
			}
		}
	}
}
