/*
 * Builds a runtime skill from a SkillDefinition and its owning card. It copies the identifier and
 * the innate, basic and talent flags, creates a payment Location and an Effect from the
 * definition's effect, and forwards cost, encounter and usage properties to the definition. The
 * definition field is not serialized. Deserialize reloads it from DefinitionCache by Identifier
 * and hands its effect definition back to the Effect, so Identifier must survive serialization.
 */
using System;
using Handelabra.OneDeckDungeon.Engine;
using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class Skill : BaseModel
    {
        /// <summary>
        /// Null after deserialization until Deserialize runs, and every forwarding property below
        /// reads it.
        /// </summary>
        [field: NonSerialized]
        private SkillDefinition _skillDefinition;
		
		//cache skill definition internally, and expose it as a read-only property
		public SkillDefinition SkillDefinition
		{
			get
			{
				return _skillDefinition;
			}
		}

        public Effect Effect { get; private set; }
        public bool IsInnateSkill { get; private set; }
        public bool IsBasicSkill { get; private set; }
        public bool IsTalentSkill { get; private set; }

        public Card OwnerCard { get; private set; }
        public Talent OwnerTalent { get; private set; }        

        //this is a location to place the cards treated like tokens to "fuel" the skill
        public Location PaymentLocation { get; private set; }

        //these summarize the correct cost for this skill
        public DieType? CostDieType { get { return SkillDefinition.CostDieType; } }
        public int? CostAmount { get { return SkillDefinition.CostAmount; } }

        public IEnumerable<EncounterType> EncounterTypes { get { return SkillDefinition.EncounterTypes; } }
        public bool IsPassive { get { return SkillDefinition.IsPassive; } }
        public bool IsUsableInBossFightOnly { get { return SkillDefinition.IsUsableInBossFightOnly; } }
        public bool HasDynamicBoxValue { get { return SkillDefinition.HasDynamicBoxValue; } }
        public int? MaximumDieValuePayment { get { return SkillDefinition.MaximumDieValuePayment; } }

        public Skill(SkillDefinition skillDefinition, Card card, bool isInnateSkill, bool isBasicSkill, bool isTalentSkill)
        {
            OwnerCard = card;
            _skillDefinition = skillDefinition;

            // Kept on the skill itself because Deserialize uses it as the key to recover the
            // definition.
            Identifier = skillDefinition.Identifier;

            // A missing effect definition is only logged. Construction continues and the Effect is
            // built with a null definition.
            if (SkillDefinition.EffectDefinition == null)
            {
                Log.Error("SkillDefinition.EffectDefinition is null: " + skillDefinition.Identifier);
            }

            IsBasicSkill = isBasicSkill;
            IsInnateSkill = isInnateSkill;
            IsTalentSkill = isTalentSkill;
            
            //payment location is generic and useable by all skills
            PaymentLocation = new Location(LocationType.Payment, this);

            Effect = new Effect(SkillDefinition.EffectDefinition, this);
        }

        /// <summary>
        /// Order matters: the definition has to be restored first, because its EffectDefinition is
        /// then passed to the existing Effect.
        /// </summary>
        protected override void Deserialize()
        {
            _skillDefinition = DefinitionCache.GetSkillDefinition(Identifier);
            Effect.SetDefinition(_skillDefinition.EffectDefinition);
        }

        public override string ToString()
        {
            // EncounterTypes goes through the definition, so calling this before Deserialize has
            // run throws.
            return string.Format("[Skill: Identifier={0}, Card={1}, Effect={2}, CostDieType={3}, CostAmount={4}, EncounterTypes=[{5}]]",
                                 Identifier,
                                 OwnerCard,
                                 Effect,
                                 CostDieType,
                                 CostAmount,
                                 EncounterTypes.ToCommaList());
        }
    }
}
