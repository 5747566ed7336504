/*
 * Models a potion reward held by a card, wrapping one effect built from the PotionDefinition and
 * taking its Identifier from that effect. The definition is not serialized; Deserialize reloads it
 * from DefinitionCache by that Identifier and passes its effect definition back to the effect.
 */
using System;
using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	[System.Serializable]
	public class Potion : BaseModel
	{
		public Card OwnerCard { get; private set; }

		public Effect Effect { get; private set; }

		[System.NonSerialized]
		private PotionDefinition _potionDefinition;

		public PotionDefinition PotionDefinition
		{
			get { return _potionDefinition; }
		}

		public IEnumerable<EncounterType> EncounterTypes
		{
			get { return this.PotionDefinition.EncounterTypes; }
		}

		public bool IsPersistent
		{
			get { return this.PotionDefinition.IsPersistent; }
		}

		public int? MaximumUsesPerTurn
		{
			get { return this.PotionDefinition.MaximumUsesPerTurn; }
		}

		public string Title
		{
			get { return this.Effect.Title; }
		}

		/// <summary>
		/// The effect is created first because Identifier is copied from it; the effect is owned by
		/// the potion, not by the card.
		/// </summary>
		public Potion(PotionDefinition potionDefinition, Card ownerCard)
		{
			this.OwnerCard = ownerCard;
			this.Effect = new Effect(potionDefinition.EffectDefinition, this);
			this.Identifier = this.Effect.Identifier;
			_potionDefinition = potionDefinition;
		}

		protected override void Deserialize()
		{
			_potionDefinition = DefinitionCache.GetPotionDefinition(Identifier);
			Effect.SetDefinition(_potionDefinition.EffectDefinition);
		}

		public override string ToString()
		{
			string ownerCardIdentifier = OwnerCard != null ? OwnerCard.Identifier : "Null";
			return string.Format("[Potion: OwnerCard={0}, PotionDefinition={1}]", ownerCardIdentifier, PotionDefinition);
		}
	}
}
