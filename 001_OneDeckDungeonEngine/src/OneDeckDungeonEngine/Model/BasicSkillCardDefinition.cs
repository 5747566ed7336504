/*
 * Describes one basic skill card loaded from JSON. LoadJSON reads the identifier and expansion,
 * resolves the linked skill definition, and takes the card's title from that skill's effect, while
 * LoadJSONArray supplies the raw list of such entries.
 */
using Boomlagoon.JSON;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	public class BasicSkillCardDefinition : BaseDefinition
	{
		#region Properties

		public string Title { get; private set; }

		public SkillDefinition SkillDefinition { get; private set; }

		#endregion Properties

		#region Constructors

		public BasicSkillCardDefinition(JSONObject jsonObject) : base(jsonObject) { }

		#endregion Constructors

		#region LoadJsonArray

		public static JSONArray LoadJSONArray()
		{
			return LoadJSONArray("BasicSkillCardList", "basicSkills");
		}

		#endregion LoadJsonArray

		#region LoadJSON

		public override void LoadJSON(JSONObject jsonObject)
		{
			Identifier = GetString(jsonObject, "identifier");
			ExpansionIdentifier = GetString(jsonObject, "expansionIdentifier");
			SkillDefinition = GetSkillDefinition(jsonObject, "skillIdentifier");
			// Without a skill definition no title can be derived, so Title stays unset and only a
			// warning is logged.
			if (SkillDefinition != null)
			{
				Title = SkillDefinition.EffectDefinition.Title;
			}
			else
			{
				Log.Warning("BasicSkillCardDefinition has no Title because it could not create a skill definition.");
			}
		}

		#endregion

		#region ToString

		public override string ToString()
		{
			return string.Format("[BasicSkillCardDefinition: Title={0}, ExpansionIdentifier={1}, SkillDefinition={2}]", Title, ExpansionIdentifier, SkillDefinition);
		}

		#endregion
	}
}
