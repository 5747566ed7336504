/*
 * Represents an encounter card whose definition decides whether it carries a foe or a peril, and
 * whether it rewards a skill or a potion. The constructor builds just those objects, and most
 * properties read the definition, which is left out of serialization. On deserialization the
 * definition is fetched again from DefinitionCache by Identifier and handed to the foe or peril.
 * The card also keeps a door-open flag that only SetDoorOpen changes.
 */
using System;
using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	[System.Serializable]
	public class EncounterCard : Card
	{
		[System.NonSerialized]
		private EncounterCardDefinition _encounterCardDefinition; // so as to not serialize at run time

		public Challenge Challenge { get; private set; }
		public Skill Skill { get; private set; }

		public Potion Potion { get; private set; }

		public bool IsDoorOpen { get; private set; }

		public EncounterCardDefinition EncounterCardDefinition
		{
			get { return _encounterCardDefinition; }
		}

		public override BaseDefinition Definition
		{
			get { return _encounterCardDefinition; }
		}

		public int ExperiencePoints
		{
			get { return this.EncounterCardDefinition.ExperiencePoints; }
		}

		public IEnumerable<Item> Items
		{
			get { return this.EncounterCardDefinition.Items; }
		}

		public ChallengeType ChallengeType
		{
			get { return this.Challenge.ChallengeType; }
		}

		/// <summary>
		/// Depends on the definition's IsFoe flag matching the Challenge built in the constructor;
		/// the cast is attempted only when IsFoe is true.
		/// </summary>
		public Foe Foe
		{
			get 
			{ 
				if (this.IsFoe) {
					return (Foe)this.Challenge;
				} else {
					return null;
				}
			}
		}

		public Peril Peril
		{
			get 
			{
				if (this.IsPeril) {
					return (Peril)this.Challenge;
				} else {
					return null;
				}
			}
		}

		public RewardType RewardType
		{
			get { return this.EncounterCardDefinition.RewardType; }
		}

		public bool IsFoe
		{
			get { return this.EncounterCardDefinition.IsFoe; }
		}

		public bool IsPeril
		{
			get { return this.EncounterCardDefinition.IsPeril; }
		}

		public bool HasSkillReward
		{
			get { return this.EncounterCardDefinition.HasSkillReward; }
		}

		public bool HasPotionReward
		{
			get { return this.EncounterCardDefinition.HasPotionReward; }
		}

		public bool HasGate
		{
			get { return this.EncounterCardDefinition.HasGate; }
		}

		public bool HasLeaf
		{
			get { return this.EncounterCardDefinition.HasLeaf; }
		}

		public EncounterCard (EncounterCardDefinition definition) 
			: base (CardType.Encounter, definition.Identifier, definition.Title) 
		{
			_encounterCardDefinition = definition;
			// IsFoe is checked first, so a definition flagged as both produces a Foe; with neither
			// flag set, Challenge stays null.
			if (IsFoe) {
				this.Challenge = new Foe (this, definition.FoeDefinition);
			} else if (IsPeril) {
				this.Challenge = new Peril (this, definition.PerilDefinition);
			}
			// The reward is either a skill or a potion, never both; the skill wins when both flags
			// are set.
			if (HasSkillReward)
			{
				this.Skill = new Skill (definition.SkillDefinition, this, false, false, false);
			}
			else if(HasPotionReward)
            {
				this.Potion = new Potion(definition.PotionDefinition, this);
			}
		}

		protected override void Deserialize()
		{
			_encounterCardDefinition = DefinitionCache.GetEncounterCardDefinition (Identifier);
			
			// This has to follow the reload above, since IsFoe and IsPeril read the definition;
			// the Skill and Potion are not touched here.
			if (IsFoe) {
				this.Challenge.SetDefinition (_encounterCardDefinition.FoeDefinition);
			}
			else if (IsPeril) {
				this.Challenge.SetDefinition (_encounterCardDefinition.PerilDefinition);
			}
		}

		public override string ToString ()
		{
			string challengeString = "";
			if (IsFoe) {
				challengeString = "Foe=" + Foe;
			}
			else if (IsPeril) {
				challengeString = "Peril=" + Peril;
			}
			string rewardString = "";
			if (HasSkillReward) {
				rewardString = "Skill=" + Skill;
			}
			else if (HasPotionReward) {
				rewardString = "Potion=" + Potion;
			}
			return string.Format ("[EncounterCard: ExperiencePoints={0}, Items=[{1}], ChallengeType={2},\n{3}, RewardType={4},\n{5}]", ExperiencePoints, Items.ToCommaList(), ChallengeType, challengeString, RewardType, rewardString);
		}

		public void SetDoorOpen(bool doorOpen)
		{
			IsDoorOpen = doorOpen;
		}
	}
}
