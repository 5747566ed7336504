/*
 * Parses one challenge box from JSON; the caller supplies its index within the parent list. A die
 * type of "any" leaves DieType null. A box value of "x" leaves BoxValue null and requires a
 * non-empty Identifier. Any other value must be at least 1, and at most 6 unless the box is
 * multi-box. Armor and multi-box flags are optional, and the consequence counts default to 0.
 */
using System;
using Boomlagoon.JSON;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	public class ChallengeBoxDefinition : BaseDefinition
	{
		public int BoxIndex { get; private set; }
		public DieType? DieType { get; private set; }
        public int? BoxValue { get; private set; }
        public bool IsArmor { get; private set; }
		public int ConsequenceWounds { get; private set; }
		public int ConsequenceTime { get; private set; }
		public int ConsequenceSkulls { get; private set; }
        public int ConsequencePoison { get; private set; }

        /// <summary>
        /// Unlike the other properties, this has a public setter, so code outside this class can
        /// change it after loading.
        /// </summary>
        public bool IsMultiBox { get; set; }
		
		public ChallengeBoxDefinition(JSONObject jsonObject, string identifier, int index)
			: base(jsonObject, identifier)
		{
			BoxIndex = index;	
		}
		

		public override void LoadJSON(JSONObject jsonObject)
		{
			IsMultiBox = GetBoolean(jsonObject, "isMultiBox", true);

			var dieType = GetString(jsonObject, "dieType");
            // ToLower makes the check case-insensitive, so "Any" and "ANY" also leave DieType
            // null.
            if (dieType.ToLower() != "any")
            {
                DieType = GetDieType(jsonObject, "dieType", true);
            }

            //boxvalue validation is not technically necessary, but it helps detect errors during card creation
            string boxValueStr = GetString(jsonObject, "boxValue");

            // ToLower also lets an upper-case "X" mark a dynamic value.
            if (boxValueStr.ToLower() != "x")
            {
                BoxValue = boxValueStr.ToInt();


                // Example: 7 is rejected for a normal box but accepted for a multi-box. 0 or a
                // negative value is always rejected.
                if (BoxValue < 1 || (BoxValue > 6 && !IsMultiBox))
                {
                    throw new Exception("ChallengeBoxDefinition.LoadJSON: ChallengeBox in " + Identifier + " has an invalid value: " + BoxValue);
                }
            }
            else
            {
                // A dynamic box must carry an Identifier; null and the empty string both throw.
                if (Identifier == null || Identifier == "")
                {
                    throw new Exception("ChallengeBoxDefinition.LoadJSON: A ChallengeBox with BoxValue \"X\" does not have an Identifier, which is required.");
                }
            }
				
			IsArmor = GetBoolean(jsonObject, "isArmor", true);
				
			// Each consequence is optional with a default of 0, so .Value receives a number even
			// when the key is absent.
			ConsequenceWounds = GetInteger(jsonObject, "consequenceWounds", true, 0).Value;
			ConsequenceTime	= GetInteger(jsonObject, "consequenceTime", true, 0).Value;
			ConsequenceSkulls= GetInteger(jsonObject, "consequenceSkulls", true, 0).Value;
            ConsequencePoison = GetInteger(jsonObject, "consequencePoison", true, 0).Value;
		}

        public override string ToString()
        {
            return string.Format("[ChallengeBoxDefinition: BoxIndex={0}, DieType={1}, BoxValue={2}, IsArmor={3}, ConsequenceWounds={4}, ConsequenceTime={5}, ConsequenceSkulls={6}, IsMultiBox={7}]", BoxIndex, DieType, BoxValue, IsArmor, ConsequenceWounds, ConsequenceTime, ConsequenceSkulls, IsMultiBox);
        }
    }
}
