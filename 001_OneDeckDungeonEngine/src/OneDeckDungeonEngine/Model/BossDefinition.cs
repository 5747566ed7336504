using Boomlagoon.JSON;
using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	public class BossDefinition : ChallengeDefinition
	{
		public IEnumerable<ChallengeBoxDefinition> ChallengeBoxDefinitions { get; private set; }
		public int Health { get; private set; }
        public EffectDefinition EffectDefinition { get; private set; }
		
		public BossDefinition(JSONObject json, string identifier)
			: base(json, identifier, ChallengeType.Boss)
		{
		
		}

		public override void LoadJSON(JSONObject jsonObject)
		{
			//this calls the LoadJSON method of the base definition, and then allows us to execute
			//the following code to load in the rest of the operand fields
			base.LoadJSON(jsonObject);

			// Health has no default: if GetInteger yields no value, .Value throws, so a boss
			// without a usable "health" entry fails to load.
			Health = GetInteger(jsonObject, "health").Value;

            ChallengeBoxDefinitions = GetArrayChallengeBoxDefinitions(jsonObject, "challengeBoxes");
            EffectDefinition = GetEffectDefinition(jsonObject, "effect");
		}
	}
}
