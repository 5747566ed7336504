using Boomlagoon.JSON;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	/// <summary>
	/// A peril offers exactly two options, and both are required in the JSON.
	/// </summary>
	public class PerilDefinition : ChallengeDefinition
	{
        //peril options
        public PerilOptionDefinition PerilOptionOneDefinition { get; private set; }
        public PerilOptionDefinition PerilOptionTwoDefinition { get; private set; }

		public PerilDefinition(string identifier)
			: base("PerilList", "perils", identifier, ChallengeType.Peril)
		{
		
		}

		/// <summary>
		/// The base load runs first so the shared challenge fields are loaded before the two
		/// options.
		/// </summary>
		public override void LoadJSON(JSONObject jsonObject)
		{
			//this calls the LoadJSON method of the base definition, and then allows us to execute
			//the following code to load in the rest of the operand fields
			base.LoadJSON(jsonObject);

            PerilOptionOneDefinition = GetPerilOptionDefinition(jsonObject, "perilOptionOne");
            PerilOptionTwoDefinition = GetPerilOptionDefinition(jsonObject, "perilOptionTwo");
		}

        public override string ToString()
        {
            return string.Format("[PerilDefinition: PerilOptionOneDefinition={0}, PerilOptionTwoDefinition={1}]", PerilOptionOneDefinition, PerilOptionTwoDefinition);
        }
    }
}
