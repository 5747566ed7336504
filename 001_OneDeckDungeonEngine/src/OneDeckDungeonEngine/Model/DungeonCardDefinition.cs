/*
 * Loads a dungeon card: title, difficulty, expansion identifier, an ordered list of floors and a
 * boss. Floors are numbered from their array position starting at 1. Each floor and the boss are
 * built from inline JSON objects that carry their own identifiers. GetDungeonDifficulty converts
 * the difficulty string to the enum by name and throws on an unknown name, or on a missing value
 * when one is required.
 */
using System;
using Boomlagoon.JSON;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    public class DungeonCardDefinition : BaseDefinition
    {
        /// <summary>
        /// LoadJSON recreates this list on every call, so reloading replaces the floors instead of
        /// appending to them.
        /// </summary>
        private List<DungeonFloorDefinition> _dungeonFloorDefinitions;

        public string Title { get; private set; }
        public DungeonDifficulty DungeonDifficulty { get; private set; }

        public IEnumerable<DungeonFloorDefinition> DungeonFloorDefinitions { get { return _dungeonFloorDefinitions; } }
        public BossDefinition BossDefinition { get; private set; }

        public DungeonCardDefinition(string identifier)
            : base("DungeonCardList", "dungeons", identifier, true, true)
        {
        }

        public override void LoadJSON(JSONObject jsonObject)
        {
            _dungeonFloorDefinitions = new List<DungeonFloorDefinition>();

            Title = GetString(jsonObject, "title");

            JSONArray dungeonFloorDefinitionsJSONValues = GetArray(jsonObject, "floors");

            // Difficulty is required here, so a missing value throws inside the call and .Value
            // never sees null.
            DungeonDifficulty = GetDungeonDifficulty(jsonObject, "difficulty", false).Value;

			// Read as required here, while EncounterCardDefinition reads the same key as optional.
			ExpansionIdentifier = GetString(jsonObject, "expansionIdentifier");
			
            for (int index = 0; index < dungeonFloorDefinitionsJSONValues.Count(); index++)
            {
                JSONValue value = dungeonFloorDefinitionsJSONValues.ElementAt(index);
                string dungeonFloorDefinitionIdentifier = GetString(value.Obj, "identifier");
                // Example: the third element of "floors" becomes floor number 3, whatever its
                // identifier.
                int floorNumber = index + 1;
                var dungeonFloorDefinition = new DungeonFloorDefinition(value.Obj, dungeonFloorDefinitionIdentifier, floorNumber);
                _dungeonFloorDefinitions.Add(dungeonFloorDefinition);
            }

            JSONObject bossJSONValue = GetObject(jsonObject, "boss");
            string bossIdentifier = GetString(bossJSONValue, "identifier");
            // The boss is built from the inline "boss" object and that object's own identifier.
            BossDefinition = new BossDefinition(bossJSONValue, bossIdentifier);
        }

        public override string ToString()
        {
            // The selector puts a newline before each floor, so every floor prints on its own
            // line.
            return string.Format("[DungeonCardDefinition: Title={0}, DungeonFloorDefinitions={1},\n BossDefinition={2}]",
                                 Title,
                                 DungeonFloorDefinitions.ToCommaList(false, false, null, s => "\n" + s),
                                 BossDefinition);
        }

        public DungeonDifficulty? GetDungeonDifficulty(JSONObject jsonObject, string key, bool isOptional)
        {
            var stringValue = GetString(jsonObject, key, isOptional);
            // Null and the empty string are both treated as missing.
            if (stringValue != "" && stringValue != null)
            {
                try
                {
					// Enum.Parse without ignoreCase matches names case-sensitively and also
					// accepts numeric strings. An unknown name throws ArgumentException, which is
					// caught below and rethrown with the JSON attached.
					var parsedValue = Enum.Parse(typeof(DungeonDifficulty), stringValue);
					
                    if (parsedValue != null)
                    {
                        return (DungeonDifficulty)parsedValue;
                    }
                    else
                    {
                        throw new Exception(Identifier + ": Provided class type of " + stringValue + " could not be converted to an DungeonDifficulty.");
                    }
                }
                catch (ArgumentException e)
                {
                    throw new ArgumentException("The following jsonObject tried to create DungeonDifficulty " + stringValue +
                                                ", which does not exist in the DungeonDifficulty enum:\n" + jsonObject + "\n" + e.Message);
                }
            }
            else if (!isOptional)
            {			
                throw new Exception(Identifier + " did not provide a DungeonDifficulty.");
            }

            // Reached only when the value is missing and isOptional is true.
            return null;
        }
    }
}
