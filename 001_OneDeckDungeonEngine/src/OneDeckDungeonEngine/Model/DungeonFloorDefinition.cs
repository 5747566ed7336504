/*
 * Loads one dungeon floor: its title, lists of peril and combat challenge box definitions, and an
 * optional effect found by identifier lookup. FloorNumber is not read from JSON; the constructor
 * takes it from the caller, and DungeonCardDefinition passes the floor's 1-based position.
 */
using Boomlagoon.JSON;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	public class DungeonFloorDefinition : BaseDefinition
	{
		public string Title { get; private set; }
		public int FloorNumber { get; private set; }

        //peril challenge boxes
        public IEnumerable<ChallengeBoxDefinition> PerilChallengeBoxDefinitions { get; private set; }
        //combat challenge boxes
        public IEnumerable<ChallengeBoxDefinition> CombatChallengeBoxDefinitions { get; private set; }

		public EffectDefinition EffectDefinition { get; private set; }

		public DungeonFloorDefinition(JSONObject jsonObject, string identifier, int floorNumber)
			: base(jsonObject, identifier)
		{
			FloorNumber = floorNumber;
		}

		public override void LoadJSON(JSONObject jsonObject)
		{
			Title = GetString(jsonObject, "title");

			// ToList builds each parsed list once, so every later enumeration sees the same
			// definition objects.
			PerilChallengeBoxDefinitions = GetArrayChallengeBoxDefinitions(jsonObject, "perilChallengeBoxes").ToList();
			CombatChallengeBoxDefinitions = GetArrayChallengeBoxDefinitions(jsonObject, "combatChallengeBoxes").ToList();
			
			// Optional lookup by identifier, whereas BossDefinition reads its effect from the
			// "effect" key.
			EffectDefinition = GetEffectDefinitionLookup(jsonObject, "effectIdentifier", true);
		}

        public override string ToString()
        {
            // Both box lists are printed in full through ToCommaList.
            return string.Format("[DungeonFloorDefinition: Title={0}, FloorNumber={1}, PerilChallengeBoxDefinitions={2}, CombatChallengeBoxDefinitions={3}, EffectDefinition={4}]", Title, FloorNumber, PerilChallengeBoxDefinitions.ToCommaList(), CombatChallengeBoxDefinitions.ToCommaList(), EffectDefinition);
        }
	}
}
