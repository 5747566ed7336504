/*
 * Loads one skill's definition from the "SkillList" source under the "skills" key, found by
 * identifier. LoadJSON reads the required effect first, and whether the skill is passive comes
 * from that effect. Only non-passive skills read a cost, which is "free", a die type with an
 * integer amount, or a die type with "x" for a dynamic amount. Encounter types must be given
 * unless the skill is passive or usable only in the boss fight.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using System;
using Boomlagoon.JSON;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    public class SkillDefinition : BaseDefinition
    {
        public EffectDefinition EffectDefinition { get; private set; }
        public bool IsPassive { get; private set; }
        public DieType? CostDieType { get; private set; }
        public int? CostAmount { get; private set; }
        public IEnumerable<EncounterType> EncounterTypes { get; private set; }
        public bool IsUsableInBossFightOnly { get; private set; }
        public bool HasDynamicBoxValue { get; private set; }
        public int? MaximumDieValuePayment { get; private set; }

        public SkillDefinition(string identifier)
			: base("SkillList", "skills", identifier, true, true)
		{
		}

        public override void LoadJSON(JSONObject jsonObject)
        {
            EffectDefinition = GetEffectDefinition(jsonObject, "effect");
            // Passivity is taken from the effect definition, not from a key of the skill.
            IsPassive = EffectDefinition.IsPassive;
            if (!IsPassive)
            {
                // A non-passive skill must name a cost die type; "free" leaves both CostDieType
                // and CostAmount null.
                var dieType = GetString(jsonObject, "costDieType", false);
                if (dieType != "free")
                {
                    CostDieType = GetDieType(dieType);

                    // For example, costAmount 3 gives CostAmount 3, "x" or "X" sets
                    // HasDynamicBoxValue and leaves CostAmount null, and any other string throws.
                    var costAmountString = GetString(jsonObject, "costAmount", true);
                    if (costAmountString == null)
                    {
                        CostAmount = GetInteger(jsonObject, "costAmount");
                    }
                    else if (costAmountString.ToLower() == "x")
                    {
                        HasDynamicBoxValue = true;
                    }
                    else
                    {
                        throw new Exception("Skill had a DieType but had an invalid or missing \"costAmount\"");
                    }
                }
            }
            IsUsableInBossFightOnly = GetBoolean(jsonObject, "bossOnly", true);
            // Encounter types are required only for active skills that are not boss-only.
            var canBeMissing = IsPassive || IsUsableInBossFightOnly;
            // The result is stored as a list, so later reads enumerate a fixed collection.
            EncounterTypes = GetArrayEncounterType(jsonObject, "encounterTypes", canBeMissing).ToList();
            MaximumDieValuePayment = GetInteger(jsonObject, "maximumDieValuePayment", true);
        }

        public override string ToString()
        {
            return string.Format("[SkillDefinition: EffectDefinition={0}, CostDieType={1}, CostAmount={2}, EncounterTypes=[{3}]]", EffectDefinition, CostDieType, CostAmount, EncounterTypes.ToCommaList());
        }
    }
}
