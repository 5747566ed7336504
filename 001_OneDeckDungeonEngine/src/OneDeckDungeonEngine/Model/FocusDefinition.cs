/*
 * Holds a focus read from JSON: its identifier, title, basic flag and the talent definitions built
 * from the "talents" array, one TalentDefinition per element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    public class FocusDefinition : BaseDefinition
    {
        public string Title { get; private set; }

        public IEnumerable<TalentDefinition> TalentDefinitions { get; private set; }

        public bool IsBasic { get; private set; }

        public FocusDefinition(Boomlagoon.JSON.JSONObject jsonObject) : base(jsonObject)
        {
        }

        public override void LoadJSON(Boomlagoon.JSON.JSONObject jsonObject)
        {
            Identifier = GetString(jsonObject, "identifier");
            Title = GetString(jsonObject, "title");
            TalentDefinitions = GetArrayTalentDefinitions(jsonObject, "talents");
            IsBasic = GetBoolean(jsonObject, "isBasic", true, true);
        }

        /// <summary>
        /// Turns each object in the array into a TalentDefinition, keeping array order. When
        /// GetArray yields null the result is an empty list, not null. Elements are read through
        /// their Obj member, so the array is expected to hold objects.
        /// </summary>
        IEnumerable<TalentDefinition> GetArrayTalentDefinitions(Boomlagoon.JSON.JSONObject jsonObject, string key, bool isOptional = false)
        {
            Boomlagoon.JSON.JSONArray jsonArray = GetArray(jsonObject, key, isOptional);
            List<TalentDefinition> definitions = new List<TalentDefinition>();
            if (jsonArray != null)
            {
                IEnumerable<Boomlagoon.JSON.JSONObject> jsonObjects = jsonArray.Select(a => a.Obj);
                for (int i = 0; i < jsonObjects.Count(); i++)
                {
                    TalentDefinition def = new TalentDefinition(jsonObjects.ElementAt(i));
                    if (def != null)
                    {
                        definitions.Add(def);
                    }
                }
            }
            return definitions;
        }
    }
}
