/*
 * Runtime instance of an effect definition bound to an owner, which may be a card, skill or
 * potion. Construction builds a chain: a child Effect is created from the definition's child
 * definition, linked back through ParentEffect, and this repeats down the chain. Title, Body and
 * ShortBody fall back to the parent when the definition leaves them null. The definition is not
 * serialized, so after deserialization it must be restored with SetDefinition, which also walks
 * down to children that lack one, before any property that reads EffectDefinition is used.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class Effect : BaseModel
    {
        public BaseModel Owner { get; private set; }
        public Effect ChildEffect { get; set; }
        public Effect ParentEffect { get; private set; }
        /// <summary>
        /// Skipped by serialization; until SetDefinition restores it, Title, Body, EffectClassType,
        /// ChildEffectPolicy and EffectPriority would all dereference null.
        /// </summary>
        [NonSerialized]
        private EffectDefinition _effectDefinition;
        public EffectDefinition EffectDefinition { get { return _effectDefinition; } }
        public string Title
        {
            get
            {
                // A child whose definition has no title shows its parent's, and so on up the
                // chain; for example, a child with title null under a parent titled "Cleave"
                // reports "Cleave".
                if (EffectDefinition.Title != null)
                    return EffectDefinition.Title;
                if (ParentEffect != null)
                    return ParentEffect.Title;
                return null;
            }
        }
        public EffectClassType EffectClassType { get { return EffectDefinition.EffectClassType; } }
        public string Body
        {
            get
            {
                if (EffectDefinition.Body != null)
                    return EffectDefinition.Body;
                if (ParentEffect != null)
                    return ParentEffect.Body;
                return null;
            }
        }
        public string ShortBody
        {
            get
            {
                if (EffectDefinition.ShortBody != null)
                    return EffectDefinition.ShortBody;
                if (ParentEffect != null)
                    return ParentEffect.ShortBody;
                return null;
            }
        }
        public Card OwnerCard { get { return Owner as Card; } }
        public Skill OwnerSkill { get { return Owner as Skill; } }
        public Potion OwnerPotion { get { return Owner as Potion; } }
        public Skill ReplacementSkill { get; private set; }
        public ChildEffectPolicy ChildEffectPolicy { get { return EffectDefinition.ChildEffectPolicy; } }
        public EffectPriority EffectPriority { get { return EffectDefinition.EffectPriority; } }

        /// <summary>
        /// Owner is assigned before the child is built because the child receives the same Owner,
        /// and this instance is passed as the child's parent so its text can fall back here.
        /// </summary>
        public Effect(EffectDefinition effectDefinition, BaseModel owner, Effect parentEffect = null)
        {
            Identifier = effectDefinition.Identifier;
            ParentEffect = parentEffect;
            SetDefinition(effectDefinition);
            Owner = owner;
            if (effectDefinition.ChildEffectDefinition != null)
            {
                ChildEffect = new Effect(effectDefinition.ChildEffectDefinition, Owner, this);
            }
			// A replacement skill is built only when the owner is a Skill; it copies that skill's
			// owner card and its innate, basic and talent flags.
			if (effectDefinition.ReplacementSkillDefinition != null && OwnerSkill != null)
			{
				ReplacementSkill = new Skill(effectDefinition.ReplacementSkillDefinition, OwnerSkill.OwnerCard, OwnerSkill.IsInnateSkill, OwnerSkill.IsBasicSkill, OwnerSkill.IsTalentSkill);
			}
        }

        public void SetDefinition(EffectDefinition effectDefinition)
        {
            Identifier = effectDefinition.Identifier;
            _effectDefinition = effectDefinition;
            // Descends only into a child whose definition is missing, which is the state after
            // deserialization; a freshly constructed chain already has each child's definition
            // set.
            if (ChildEffect != null && ChildEffect.EffectDefinition == null && _effectDefinition.ChildEffectDefinition != null)
            {
                ChildEffect.SetDefinition(_effectDefinition.ChildEffectDefinition);
            }
        }

        public override string ToString()
        {
            var ownerString = Owner != null ? Owner.Identifier : "Null";
            // Formatting ChildEffect calls its ToString as well, so the whole chain down from this
            // effect is printed.
            return string.Format("[Effect: Identifier={0}, Title={1}, EffectClassType={2}, Body={3}, Owner={4}, ChildEffect={5}]", Identifier, Title, EffectClassType, Body, ownerString, ChildEffect);
        }

        public bool IsEffectClassType(EffectClassType type)
        {
            return EffectClassType == type;
        }
    }
}
