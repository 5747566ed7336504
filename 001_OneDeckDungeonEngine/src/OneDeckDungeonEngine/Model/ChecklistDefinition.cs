/*
 * Defines a checklist from JSON: its identifier, its expansion, focus definitions built from its
 * focuses array, and basic skill card definitions built from the separate basic skill list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	public class ChecklistDefinition : BaseDefinition
	{
		#region Properties

		public IEnumerable<FocusDefinition> FocusDefinitions { get; private set; }
		public IEnumerable<BasicSkillCardDefinition> BasicSkillCardDefinitions { get; private set; }

		#endregion Properties

		#region Constructors

		public ChecklistDefinition(string identifier)
			:base("ChecklistList", "checklists", identifier)
		{
		}

		/// <summary>
		/// Do not use. For Definition cache only.
		/// </summary>
		public ChecklistDefinition(JSONObject json, string identifier)
			:base(json, identifier)
		{
		}

		#endregion Constructors

		#region LoadJSON

		public override void LoadJSON(JSONObject jsonObject)
		{
			Identifier = GetString(jsonObject, "identifier");
			ExpansionIdentifier = GetString(jsonObject, "expansionIdentifier");
			FocusDefinitions = GetArrayFocusDefinitions(jsonObject, "focuses");
			// Basic skill definitions come from the shared list loader, not from this checklist's
			// own JSON object.
			BasicSkillCardDefinitions = GetBasicSkillCardDefinitions();
		}

		private IEnumerable<BasicSkillCardDefinition> GetBasicSkillCardDefinitions()
		{
			var definitions = new List<BasicSkillCardDefinition>();

			// Each array entry becomes one definition, kept in the order the loader returns them.
			foreach (var value in BasicSkillCardDefinition.LoadJSONArray())
			{
				var definition = new BasicSkillCardDefinition(value.Obj);
				definitions.Add(definition);
			}

			return definitions;
		}

		private IEnumerable<FocusDefinition> GetArrayFocusDefinitions(JSONObject jsonObject, string key, bool isOptional = false)
		{
			// When GetArray returns null the method returns an empty list, so FocusDefinitions is
			// never null after LoadJSON.
			var jsonArray = GetArray(jsonObject, key, isOptional);
			var definitions = new List<FocusDefinition>();
			if (jsonArray != null)
			{
				var focusObjects = jsonArray.Select(a => a.Obj);
				for (int i = 0; i < focusObjects.Count(); i++)
				{
					// Each JSON object in the array becomes one FocusDefinition, and array order
					// is preserved.
					var definition = new FocusDefinition(focusObjects.ElementAt(i));
					if (definition != null)
					{
						definitions.Add(definition);
					}
				}
			}
			return definitions;
		}

		#endregion LoadJSON
	}
}
