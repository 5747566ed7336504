/*
 * Represents one floor of a dungeon card, owning its peril and combat challenge boxes and an
 * optional effect, all built from a DungeonFloorDefinition. Title and FloorNumber are read from
 * that definition, which is not serialized, so they work only once SetDefinition has supplied one.
 * The floor has no Deserialize override; after loading, the owning DungeonCard calls
 * SetDefinition, which updates the effect and each box by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	[System.Serializable]
	public class DungeonFloor : BaseModel
	{
		private List<ChallengeBox> _perilChallengeBoxes;
		private List<ChallengeBox> _combatChallengeBoxes;
		[System.NonSerialized]
		private DungeonFloorDefinition _dungeonFloorDefinition;

		public DungeonCard OwnerDungeonCard { get; private set; }

		public IEnumerable<ChallengeBox> PerilChallengeBoxes
		{
			get { return _perilChallengeBoxes; }
		}

		public IEnumerable<ChallengeBox> CombatChallengeBoxes
		{
			get { return _combatChallengeBoxes; }
		}

		public Effect Effect { get; private set; }

		public DungeonFloorDefinition DungeonFloorDefinition
		{
			get { return _dungeonFloorDefinition; }
		}

		public string Title
		{
			get { return this.DungeonFloorDefinition.Title; }
		}

		public int FloorNumber
		{
			get { return this.DungeonFloorDefinition.FloorNumber; }
		}

		/// <summary>
		/// SetDefinition runs before the boxes and effect exist, so its null checks skip those
		/// parts and it only stores the definition that CreateChallengeBoxes and CreateEffect then
		/// read.
		/// </summary>
		public DungeonFloor (DungeonFloorDefinition definition, DungeonCard dungeonCard)
			: base()
		{
			this.Identifier = definition.Identifier;
			SetDefinition (definition);
			OwnerDungeonCard = dungeonCard;
			CreateChallengeBoxes ();
			CreateEffect ();
		}

		public void SetDefinition (DungeonFloorDefinition definition)
		{
			_dungeonFloorDefinition = definition;

			// Boxes are matched to the definition's lists by index; a box with no counterpart at
			// its index keeps its previous definition.
			if (this.CombatChallengeBoxes != null)
			{
				for (var i = 0; i < this.CombatChallengeBoxes.Count (); i++)
				{
					if (i < this.DungeonFloorDefinition.CombatChallengeBoxDefinitions.Count ()) {
						var challengeBoxDefinition = this.DungeonFloorDefinition.CombatChallengeBoxDefinitions.ElementAt (i);
						this.CombatChallengeBoxes.ElementAt (i).SetDefinition (challengeBoxDefinition);
					}
				}
			}

			if (this.PerilChallengeBoxes != null)
			{
				for (var i = 0; i < this.PerilChallengeBoxes.Count (); i++)
				{
					if (i < this.DungeonFloorDefinition.PerilChallengeBoxDefinitions.Count ()) {
						var challengeBoxDefinition = this.DungeonFloorDefinition.PerilChallengeBoxDefinitions.ElementAt (i);
						this.PerilChallengeBoxes.ElementAt (i).SetDefinition (challengeBoxDefinition);
					}
				}
			}

			if (this.Effect != null)
			{
				this.Effect.SetDefinition (definition.EffectDefinition);
			}
		}

		private void CreateChallengeBoxes()
		{
			_perilChallengeBoxes = new List<ChallengeBox> ();
			foreach (var challengeBoxDefinition in this.DungeonFloorDefinition.PerilChallengeBoxDefinitions) {
				var challengeBox = new ChallengeBox (challengeBoxDefinition, this);
				_perilChallengeBoxes.Add (challengeBox);
			}

			_combatChallengeBoxes = new List<ChallengeBox> ();
			foreach (var challengeBoxDefinition in this.DungeonFloorDefinition.CombatChallengeBoxDefinitions) {
				var challengeBox = new ChallengeBox (challengeBoxDefinition, this);
				_combatChallengeBoxes.Add (challengeBox);
			}
		}

		/// <summary>
		/// A floor without an effect definition leaves Effect null, so callers have to check it
		/// before use.
		/// </summary>
		private void CreateEffect()
		{
			if (this.DungeonFloorDefinition.EffectDefinition != null)
			{
				this.Effect = new Effect (this.DungeonFloorDefinition.EffectDefinition, this);
			}
		}

		public override string ToString ()
		{
			return string.Format ("[DungeonFloor: DungeonCard={0}, Title={1}, FloorNumber={2}, PerilChallengeBoxes={3}, CombatChallengeBoxes={4}, Effect={5}]", this.OwnerDungeonCard.Identifier, Title, FloorNumber, PerilChallengeBoxes.ToCommaList(), CombatChallengeBoxes.ToCommaList(), Effect);
		}
	}
}
