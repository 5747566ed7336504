/*
 * Loads an encounter card and requires it to name exactly one challenge (a foe or a peril, each
 * found by identifier lookup) and exactly one reward (a skill or a potion). Title, experience,
 * challenge type and the typed foe and peril views all come from the single ChallengeDefinition.
 * RewardType follows from whether a skill was found. Items and the gate and leaf flags are read
 * directly from the JSON.
 */
using System;
using Boomlagoon.JSON;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	//These definitions parse the JSON files imported by this application and stored relative to their executable
	public class EncounterCardDefinition : BaseDefinition
	{
        /// <summary>
        /// Works only after LoadJSON has set ChallengeDefinition.
        /// </summary>
        public string Title { get { return ChallengeDefinition.Title; } }

		/// <summary>
		/// .Value throws if the challenge defines no experience points.
		/// </summary>
		public int ExperiencePoints { get { return ChallengeDefinition.ExperiencePoints.Value; } }

        public IEnumerable<Item> Items { get; private set; }

        public ChallengeType ChallengeType { get { return ChallengeDefinition.ChallengeType; } }

        //ChallengeType can't be a Lookup because the JSON definition of an encounter card specifies the type of the challenge.
        //The ChallengeIdentifier points back to a Foe or Peril using a Lookup
        public ChallengeDefinition ChallengeDefinition { get; private set; }

        /// <summary>
        /// The cast is guarded by IsFoe, so a peril card returns null instead of throwing;
        /// PerilDefinition below works the same way.
        /// </summary>
        public FoeDefinition FoeDefinition { get { return IsFoe ? (FoeDefinition)ChallengeDefinition : null; } }

        public PerilDefinition PerilDefinition { get { return IsPeril ? (PerilDefinition)ChallengeDefinition : null; } }
		
        /// <summary>
        /// Potion is inferred only from the absence of a skill. After a successful LoadJSON exactly
        /// one of the two exists, so the result matches the card.
        /// </summary>
        public RewardType RewardType
        {
            get
            {
                if (SkillDefinition == null)
                {
                    return RewardType.Potion;
                }
                else
                {            
                    return RewardType.Skill;                    
                }
            }
        }

        public SkillDefinition SkillDefinition { get; private set; }
        public PotionDefinition PotionDefinition { get; private set; }

        public bool IsFoe { get { return ChallengeType == ChallengeType.Foe; } }
        public bool IsPeril { get { return ChallengeType == ChallengeType.Peril; } }

        public bool HasSkillReward { get { return RewardType == RewardType.Skill; } }
        public bool HasPotionReward { get { return RewardType == RewardType.Potion; } }

        public bool HasGate { get; private set; }
        public bool HasLeaf { get; private set; }

        public EncounterCardDefinition(string identifier)
            : base("EncounterCardList", "encounters", identifier, true, true)
        {
        }

        public override void LoadJSON(JSONObject jsonObject)
        {
			// Optional here, unlike DungeonCardDefinition, which requires it.
			ExpansionIdentifier = GetString(jsonObject, "expansionIdentifier", true);
			Items = GetArrayItemTypes(jsonObject, "items");
            //challenge identifier is optional because any given encounter card is either a Foe or a Peril.
            var foeDefinition = GetFoeDefinition(jsonObject, "foeIdentifier", true);
            var perilDefinitionLookup = GetPerilDefinition(jsonObject, "perilIdentifier", true);

            // Throws when neither lookup found anything, because the card would have no challenge.
            if (foeDefinition == null && perilDefinitionLookup == null)
            {
                throw new Exception("EncounterCard does not contain a Foe or Peril definition: " + Identifier);
            }

            if (foeDefinition != null && perilDefinitionLookup != null)
            {
                throw new Exception("EncounterCard cannot contain both a Foe and Peril definition: " + Identifier);
            }

            // After the two checks above exactly one definition is non-null, so exactly one branch
            // runs.
            if (foeDefinition != null)
            {
                ChallengeDefinition = foeDefinition;
            }
            else if (perilDefinitionLookup != null)
            {
                ChallengeDefinition = perilDefinitionLookup;
            }

            //skill identifier is optional because any given encounter card is either a Skill or a Potion.
            SkillDefinition = GetSkillDefinition(jsonObject, "skillIdentifier", true);
            PotionDefinition = GetPotionDefinition(jsonObject, "potionIdentifier", true);

            // The same rule as for the challenge: exactly one reward must be present, otherwise
            // one of the two checks throws.
            if (SkillDefinition == null && PotionDefinition == null)
            {
                throw new Exception("EncounterCard does not contain a Skill or Potion definition: " + Identifier);
            }

            if (SkillDefinition != null && PotionDefinition != null)
            {
                throw new Exception("EncounterCard cannot contain both a Skill and Potion definition: " + Identifier);
            }

            // Both flags are optional keys.
            HasLeaf = GetBoolean(jsonObject, "hasLeaf", true);
            HasGate = GetBoolean(jsonObject, "hasGate", true);
        }


		public override string ToString ()
		{
            // ExperiencePoints is evaluated first, so this throws if the challenge has no
            // experience value.
            return string.Format("[EncounterCardDefinition: ExperiencePoints={0}, Items=[{1}], ChallengeType={2}, ChallengeDefinition={3}, RewardType={4}, SkillDefinition={5}, PotionDefinition={6}]",
                                 ExperiencePoints,
                                 Items.ToCommaList(),
			                     ChallengeType,
                                 ChallengeDefinition,
                                 RewardType,
                                 SkillDefinition,
                                 PotionDefinition);
        }

    }
}
