/*
 * Models a foe challenge on an encounter card: an optional effect plus challenge boxes built from
 * a FoeDefinition. SetDefinition lets the base store the definition, then refreshes the boxes by
 * position. Deserialize looks up the effect's definition again in DefinitionCache by the effect's
 * Identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	[System.Serializable]
	public class Foe : Challenge
	{
		private List<ChallengeBox> _challengeBoxes;

		public Effect Effect { get; private set; }

		public override IEnumerable<ChallengeBox> ChallengeBoxes 
		{
			get { return _challengeBoxes; }
		}

		private FoeDefinition FoeDefinition
		{
			get { return (FoeDefinition)this.ChallengeDefinition; }
		}

		public Foe (EncounterCard card, FoeDefinition definition)
			: base(card, definition)
		{
			// The effect is created only when the definition has one, and it is owned by the card
			// rather than by the foe.
			if (this.FoeDefinition.EffectDefinition != null)
			{
				this.Effect = new Effect (this.FoeDefinition.EffectDefinition, card);
			}

			_challengeBoxes = CreateChallengeBoxes (this.FoeDefinition.ChallengeBoxDefinitions);
		}

		public override void SetDefinition(ChallengeDefinition definition)
		{
			// This must run first, so that FoeDefinition in the loop reads the new definition.
			base.SetDefinition(definition);

			if (this.ChallengeBoxes != null)
			{
				for (var i = 0; i < this.ChallengeBoxes.Count (); i++)
				{
					if (i < this.FoeDefinition.ChallengeBoxDefinitions.Count ()) {
						var challengeBoxDefinition = this.FoeDefinition.ChallengeBoxDefinitions.ElementAt (i);
						this.ChallengeBoxes.ElementAt (i).SetDefinition (challengeBoxDefinition);
					}
				}
			}
		}

		public override string ToString ()
		{
			string cardIdentifier = OwnerCard != null ? OwnerCard.Identifier : "";
			return string.Format ("[Foe: OwnerCard={0}, Title={1}, ExperiencePoints={2},\nEffect={3},\nChallengeBoxes=[{4}]]", cardIdentifier, Title, ExperiencePoints, Effect, ChallengeBoxes.ToCommaList());
		}

		protected override void Deserialize()
		{
			if (this.Effect != null) {
				EffectDefinition effectDefinition = DefinitionCache.GetEffectDefinition (this.Effect.Identifier, false);
				// When the cache returns null, the effect keeps the definition it already had.
				if (effectDefinition != null) {
					this.Effect.SetDefinition (effectDefinition);
				}
			}
		}
	}
}
