/*
 * Loads a potion. Its effect is built inline from the potion's own JSON object and Identifier,
 * alongside optional encounter types, a persistence flag and an optional per-turn use limit.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;


namespace Handelabra.OneDeckDungeon.Engine.Model
{
	public class PotionDefinition : BaseDefinition
    {
        public EffectDefinition EffectDefinition { get; private set; }

        public IEnumerable<EncounterType> EncounterTypes { get; private set; }
        public bool IsPersistent { get; private set; }

        public int? MaximumUsesPerTurn { get; private set; }
		
		public PotionDefinition(string identifier)
			: base("PotionList", "potions", identifier, true, true)
		{
		}

		public override void LoadJSON(JSONObject jsonObject)
		{
            //effect definitions have two flavors: inline or "lookup", basically a definition inside another definition or a reference
            //to a definition in another file.
            EffectDefinition = new EffectDefinition(jsonObject, Identifier, false);

            // Optional, unlike HeroicFeatDefinition, which does not pass the optional flag for
            // this key.
            EncounterTypes = GetArrayEncounterType(jsonObject, "encounterTypes", true);
            IsPersistent = GetBoolean(jsonObject, "isPersistent", true);
            // Nullable because the key is optional.
            MaximumUsesPerTurn = GetInteger(jsonObject, "maximumUsesPerTurn", true);
		}

        public override string ToString()
        {
            return string.Format("[PotionDefinition: EffectDefinition={0}]", EffectDefinition);
        }
    }
}
