/*
 * Parses one effect's JSON into typed properties, most of them optional and left null or false
 * when their key is absent. LoadJSON reads each key through the BaseDefinition helpers, where the
 * third argument says whether the key may be missing. A nested "childEffect" yields another
 * EffectDefinition, which Effect later turns into a child Effect. A few keys get extra handling:
 * the short body defaults to the body, an empty dice-pool combo list becomes null, "adjustment"
 * may be a number or "x", and a maximum dice count caps the quantity of dice.
 */
using Boomlagoon.JSON;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    public class EffectDefinition : BaseDefinition
    {
        /// <summary>
        /// Set only by the three-argument constructor; the other constructors leave it false.
        /// </summary>
        public bool IsChildEffect { get; private set; }
        public string Title { get; protected set; }
        public EffectClassType EffectClassType { get; private set; }
        public string Body { get; protected set; }
        public string ShortBody { get; protected set; }
        public EffectDefinition ChildEffectDefinition { get; private set; }
        public IEnumerable<ConditionType> ConditionTypes { get; private set; }
        public IEnumerable<ConditionType> NotConditionTypes { get; private set; }
        public IEnumerable<DieCombo> IfDieCombos { get; private set; }
        public IEnumerable<DieCombo> IfDieCombosInDicePool { get; private set; }
        public IEnumerable<DieType> DieTypes { get; private set; }
        /// <summary>
        /// Nullable integers here stay null when their key is absent, which keeps "not given" apart
        /// from zero.
        /// </summary>
        public int? AmountOfTime { get; private set; }
        public int? AmountOfWounds { get; private set; }
        public int? IfAmountOfWounds { get; private set; }
		public int? IfAmountOfPoison { get; private set; }
        public bool TimeInsteadOfWounds { get; private set; }
        /// <summary>
        /// Nullable so that an absent key (null) differs from an explicit false.
        /// </summary>
        public bool? HalfWounds { get; private set; }
        public Quantity QuantityOfDice { get; private set; }
        public IEnumerable<DieCombo> DieCombos { get; private set; }
        public IEnumerable<DieCombo> FromDieCombos { get; private set; }
        public IEnumerable<DieCombo> ToDieCombos { get; private set; }
        public DieCombo DieCombo { get; private set; }
        public bool MustUseOnSkill { get; private set; }
        public bool PickValue { get; private set; }
        public int? Adjustment { get; private set; }
		public bool HasDynamicAdjustment { get; private set; }

        public ChildEffectPolicy ChildEffectPolicy { get; private set; }
        public bool ExclusiveDamagePrevention { get; private set; }
        public EffectPriority EffectPriority { get; private set; }
        public bool MustCoverArmorBox { get; private set; }
        public SetChallengeBoxValueType? SetChallengeBoxValueType { get; private set; }
        public int? MinimumValue { get; private set; }
        public int? IfAmountOfTime { get; private set; }
        public BoxContent? IfBoxContent { get; private set; }
        public Beneficiary Beneficiary { get; private set; }
        public bool? CanUseOnPerilCost { get; private set; }
        public bool SelectDieType { get; private set; }
        public int? MaximumQuantityOfDice { get; private set; }

		public StateType? StateType { get; private set; }
        public int? AmountOfPoison { get; private set; }
        public int? PerDieValueOnChallenge { get; private set; }
        public int? PerHeroicDieOnChallenge { get; private set; }
        public int? PerPoisonInParty { get; private set; }
        public int? PerClosedDoor { get; private set; }
        public int? DieValue { get; private set; }
        public bool ParentDice { get; private set; }
        public bool? ChildEffectIfDiscarded { get; private set; }
        public bool ExcludeParentDice { get; private set; }
        public bool IsPassive { get; private set; }
		public bool IfArmorBox { get; private set; }
		public bool IfMultiBox { get; private set; }
		public int? IfHeroesHavePoison { get; private set; }
		public int? IfQuantityOfDiceInChallengeBox { get; private set; }
		public bool IfAllSkullsCovered { get; private set; }
		public bool IsChoice { get; private set; }
		public SkillDefinition ReplacementSkillDefinition { get; private set; }

        public EffectDefinition(string filename, string baseKey, string identifier, bool errorIfNotFound = true)
			: base(filename, baseKey, identifier, true, errorIfNotFound)
		{
		}

        public EffectDefinition(JSONObject jsonObject)
            :base(jsonObject)
        {

        }

        /// <summary>
        /// IsChildEffect is assigned before LoadJSON runs because LoadJSON reads it to decide
        /// whether "body" may be absent.
        /// </summary>
        public EffectDefinition(JSONObject jsonObject, string identifier, bool isChildEffect)
            : base(jsonObject, identifier, !isChildEffect)
        {
            IsChildEffect = isChildEffect;
            LoadJSON(jsonObject);
        }

        public override void LoadJSON(JSONObject jsonObject)
        {
            var childMissing = IsChildEffect;
            Title = GetString(jsonObject, "title", true);
            // The effect class type is required; if the lookup gives no value, .Value throws and
            // loading stops.
            EffectClassType = GetEffectClassType(jsonObject, "effectClassType").Value;
            // Body may be missing only for child effects; at runtime Effect.Body then falls back
            // to the parent's body.
            Body = GetString(jsonObject, "body", childMissing);
            ShortBody = GetString(jsonObject, "shortBody", true);
            // An effect with no short body reuses the full body.
            if (ShortBody == null)
            {
                ShortBody = Body;
            }
            // A nested "childEffect" object is parsed into its own EffectDefinition, so chains of
            // any depth come from nesting in the JSON.
            ChildEffectDefinition = GetEffectDefinition(jsonObject, "childEffect", true, true);
			ReplacementSkillDefinition = GetSkillDefinitionByIdentifier(jsonObject, "replacementSkillIdentifier", true);
			ConditionTypes = GetConditionTypes(jsonObject, "conditionTypes", true);
            NotConditionTypes = GetConditionTypes(jsonObject, "notConditionTypes", true);
            HalfWounds = GetBooleanNullable(jsonObject, "halfWounds", true, null);
			// Having both lists only logs an error; both values are kept and loading goes on.
			if (ConditionTypes != null && NotConditionTypes != null)
			{
				Log.Error("EffectDefintion cannot have both \"conditionTypes\" and \"notConditionTypes\": " + Identifier);
			}
            IfDieCombos = GetDieCombos(jsonObject, "ifDieCombos", true);
			IfDieCombosInDicePool = GetDieCombos(jsonObject, "ifDieCombosInDicePool", true);
			// An empty list is turned into null, so that null alone means "no dice-pool condition"
			// for this property.
			if (IfDieCombosInDicePool.Count() == 0)
			{
				IfDieCombosInDicePool = null;
			}
			AmountOfTime = GetInteger(jsonObject, "amountOfTime", true);
            AmountOfWounds = GetInteger(jsonObject, "amountOfWounds", true);
            DieTypes = GetDieTypes(jsonObject, "dieTypes", true);
            QuantityOfDice = GetQuantity(jsonObject, "quantityOfDice", true);
            MaximumQuantityOfDice = GetInteger(jsonObject, "maximumQuantityOfDice", true);
            // The cap is applied only when both keys are present; for example,
            // maximumQuantityOfDice 3 sets a hard maximum of 3 on QuantityOfDice.
            if (MaximumQuantityOfDice != null && QuantityOfDice != null)
            {
                QuantityOfDice.SetHardMaximum(MaximumQuantityOfDice.Value);
            }
            DieCombos = GetDieCombos(jsonObject, "dieCombos", true);
            FromDieCombos = GetDieCombos(jsonObject, "fromDieCombos", true);
            ToDieCombos = GetDieCombos(jsonObject, "toDieCombos", true);
            DieCombo = GetDieCombo(jsonObject, "dieCombo", true);
            // The property is filled from the key "mustSpendOnSkill", not from a key named after
            // the property.
            MustUseOnSkill = GetBoolean(jsonObject, "mustSpendOnSkill", true);
            PickValue = GetBoolean(jsonObject, "pickValue", true);
            // "adjustment" may be a number or the string "x" in any case; when no string is read,
            // the key is read again as an integer, so 2 gives Adjustment 2, while "X" sets
            // HasDynamicAdjustment and leaves Adjustment null.
            var adjustmentAsString = GetString(jsonObject, "adjustment", true);
            if (adjustmentAsString == null)
            {
                Adjustment = GetInteger(jsonObject, "adjustment", true);
            }
            else if (adjustmentAsString.ToLower() == "x")
            {
                HasDynamicAdjustment = true;
            }
            else
            {
                // Any other string value aborts loading of this definition.
                throw new Exception("Adjustment value not recognized: " + adjustmentAsString);
            }
            // When absent, the policy defaults to ParentThenChild.
            ChildEffectPolicy = GetChildEffectPolicy(jsonObject, "childEffectPolicy", true,  OneDeckDungeon.Engine.ChildEffectPolicy.ParentThenChild );
            ExclusiveDamagePrevention = GetBoolean(jsonObject, "exclusiveDamagePrevention", true);
            IfAmountOfWounds = GetInteger(jsonObject, "ifAmountOfWounds", true);
            IfAmountOfTime = GetInteger(jsonObject, "ifAmountOfTime", true);
            TimeInsteadOfWounds = GetBoolean(jsonObject, "timeInsteadOfWounds", true);
            // Read from the key "priority", defaulting to Medium when absent.
            EffectPriority = GetEffectPriority(jsonObject, "priority", true, OneDeckDungeon.Engine.EffectPriority.Medium);
            MustCoverArmorBox = GetBoolean(jsonObject, "mustCoverArmorBox", true);
            SetChallengeBoxValueType = GetSetChallengeBoxValueType(jsonObject, "setChallengeBoxValueType", true);
            MinimumValue = GetInteger(jsonObject, "minimumValue", true);
            // IfBoxContent comes from the key "boxContent", not "ifBoxContent".
            IfBoxContent = GetBoxContent(jsonObject, "boxContent", true);
            // When absent, the beneficiary defaults to Self.
            Beneficiary = GetBeneficiary(jsonObject, "beneficiary", true, OneDeckDungeon.Engine.Beneficiary.Self);
            // Nullable so that an absent key stays distinguishable from an explicit true or false.
            CanUseOnPerilCost = GetBooleanNullable(jsonObject, "canUseOnPerilCost", true);
            SelectDieType = GetBoolean(jsonObject, "selectDieType", true);

			IfAmountOfPoison = GetInteger(jsonObject, "ifAmountOfPoison", true);
			StateType = GetStateType(jsonObject, "stateType", true);
			AmountOfPoison = GetInteger(jsonObject, "amountOfPoison", true);
			PerDieValueOnChallenge = GetInteger(jsonObject, "perDieValueOnChallenge", true);
			PerPoisonInParty = GetInteger(jsonObject, "perPoisonInParty", true);
			PerHeroicDieOnChallenge = GetInteger(jsonObject, "perHeroicDieOnChallenge", true);
			PerClosedDoor = GetInteger(jsonObject, "perClosedDoor", true);
            DieValue = GetInteger(jsonObject, "dieValue", true);
            ParentDice = GetBoolean(jsonObject, "parentDice", true);
            ChildEffectIfDiscarded = GetBooleanNullable(jsonObject, "childEffectIfDiscarded", true);
            ExcludeParentDice = GetBoolean(jsonObject, "excludeParentDice", true);
            IsPassive = GetBoolean(jsonObject, "isPassive", true);
			IfArmorBox = GetBoolean(jsonObject, "ifArmorBox", true);
			IfMultiBox = GetBoolean(jsonObject, "ifMultiBox", true);
			IfHeroesHavePoison = GetInteger(jsonObject, "ifHeroesHavePoison", true);
			IfQuantityOfDiceInChallengeBox = GetInteger(jsonObject, "ifQuantityOfDiceInChallengeBox", true);
			IfAllSkullsCovered = GetBoolean(jsonObject, "ifAllSkullsCovered", true);
			IsChoice = GetBoolean(jsonObject, "isChoice", true);
        }

        public override string ToString()
        {
            // Formatting ChildEffectDefinition recurses, so nested child definitions are printed
            // as well.
            return string.Format("[EffectDefinition: Title={0}, EffectClassType={1}, Body=\"{2}\", ChildEffect={3}]", Title, EffectClassType, Body, ChildEffectDefinition);
        }
    }
}
