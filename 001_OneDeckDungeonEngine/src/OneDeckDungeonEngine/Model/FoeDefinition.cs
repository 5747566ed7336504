using Boomlagoon.JSON;
using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	public class FoeDefinition : ChallengeDefinition
	{
		public EffectDefinition EffectDefinition { get; private set; }

        public IEnumerable<ChallengeBoxDefinition> ChallengeBoxDefinitions { get; private set; }

		public FoeDefinition(string identifier)
			: base("FoeList", "foes", identifier, ChallengeType.Foe)
		{
		
		}

		/// <summary>
		/// The base load runs first so that Title and ExperiencePoints are in place before the
		/// foe-specific fields.
		/// </summary>
		public override void LoadJSON(JSONObject jsonObject)
		{
			//this calls the LoadJSON method of the base definition, and then allows us to execute
			//the following code to load in the rest of the operand fields
			base.LoadJSON(jsonObject);

			// The effect is optional and referenced by identifier; foes without one keep a null
			// EffectDefinition.
			EffectDefinition = GetEffectDefinitionLookup(jsonObject, "effectIdentifier", true);
            ChallengeBoxDefinitions = GetArrayChallengeBoxDefinitions(jsonObject, "challengeBoxes");
		}

        public override string ToString()
        {
            return string.Format("[FoeDefinition: Title={0}, ExperiencePoints={1}, EffectDefinition={2}, ChallengeBoxDefinitions={3}]", Title, ExperiencePoints, EffectDefinition, ChallengeBoxDefinitions.ToCommaList());
        }
    }
}
