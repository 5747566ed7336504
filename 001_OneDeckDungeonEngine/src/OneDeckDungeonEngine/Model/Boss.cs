/*
 * Models a dungeon's boss as a challenge owned by a dungeon card, building its challenge boxes and
 * one effect from a BossDefinition at construction. After deserialization the owning card calls
 * SetDefinition, which passes the fresh definition down to the effect and, by position, to each
 * box. Wounds is the only counter kept on the boss itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	[System.Serializable]
	public class Boss : Challenge
	{
		private List<ChallengeBox> _challengeBoxes;

		public DungeonCard OwnerDungeonCard
		{
			get 
			{
				if (this.OwnerCard is DungeonCard) {
					return (DungeonCard)this.OwnerCard;
				} else {
					return null;
				}
			}
		}

		public Effect Effect { get; private set; }
		public int Wounds { get; private set; } // number of wound tokens received

		public override IEnumerable<ChallengeBox> ChallengeBoxes 
		{
			get { return _challengeBoxes; }
		}

		/// <summary>
		/// The cast throws InvalidCastException if the stored definition is some other
		/// ChallengeDefinition, so this class needs a BossDefinition.
		/// </summary>
		public BossDefinition BossDefinition
		{
			// in order to get more BossDefinition-specific properties I had to cast it
			get { return (BossDefinition)this.ChallengeDefinition; }
		}

		public int TotalHealth
		{
			get { return this.BossDefinition.Health; }
		}

		public Boss (BossDefinition definition, DungeonCard dungeonCard)
			: base(dungeonCard, definition)
		{
			this.Identifier = definition.Identifier;
			CreateChallengeBoxes ();
			CreateEffect ();
		}

		public override void SetDefinition(ChallengeDefinition definition)
		{
			base.SetDefinition(definition);

			if (this.Effect != null)
			{
				this.Effect.SetDefinition (this.BossDefinition.EffectDefinition);
			}

			// update challenge box definitions inside this boss definitions...
			if (this.ChallengeBoxes != null)
			{
				// Boxes are matched to definitions by index; a box beyond the definition's count
				// keeps its previous definition.
				for (var i = 0; i < this.ChallengeBoxes.Count (); i++)
				{
					if (i < this.BossDefinition.ChallengeBoxDefinitions.Count ()) {
						var challengeBoxDefinition = this.BossDefinition.ChallengeBoxDefinitions.ElementAt (i);
						this.ChallengeBoxes.ElementAt (i).SetDefinition (challengeBoxDefinition);
					}
				}
			}
		}

		private void CreateChallengeBoxes()
		{
			_challengeBoxes = new List<ChallengeBox> ();
			foreach (var challengeBoxDefinition in this.BossDefinition.ChallengeBoxDefinitions) {
				var challengeBox = new ChallengeBox (challengeBoxDefinition, this);
				_challengeBoxes.Add (challengeBox);
			}
		}

		private void CreateEffect()
		{
			this.Effect = new Effect (this.BossDefinition.EffectDefinition, this);
		}

		public override string ToString ()
		{
			string ownerCardIdentifier = OwnerDungeonCard.Identifier;
			string challengeBoxDescription = ChallengeBoxes.ToCommaList ();
			return string.Format ("[Boss: DungeonCard={0}, Title={1}, ChallengeBoxes={2},\nHealth={3}, Effect={4}]", ownerCardIdentifier, Title, challengeBoxDescription, TotalHealth, Effect);

		}

		/// <summary>
		/// Adds the argument to the running total with no bounds, so a negative count removes
		/// wounds: 2 wounds plus 3 gives 5, and then -1 gives 4.
		/// </summary>
		public void AdjustWounds(int numberOfWounds)
		{
			this.Wounds += numberOfWounds;
		}
	}
}
