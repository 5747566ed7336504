/*
 * Offers the party a choice of how to claim the loot on an encounter card, then carries out that
 * choice. The constructor builds the allowed loot types from the card. The view then calls
 * GiveInfo to pick one; a pick the card cannot support is refused with a warning. DoActivation
 * turns the stored pick into an item, skill, potion or experience gain. The reward properties read
 * straight through to the encounter card, so each read reflects the card's current state.
 */
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class ClaimLootActivation : Activation
	{
		/// <summary>
		/// Filled once, in the constructor. Experience is always added first, then Item and
		/// SkillOrPotion when the card allows them.
		/// </summary>
		private List<LootType> _lootTypeChoices;

		public EncounterCardController EncounterCardWithLoot { get; private set; }
		public IEnumerable<Item> Items { get { return EncounterCardWithLoot.Items; } }
		public SkillController SkillController { get { return EncounterCardWithLoot.SkillController; } }
		public PotionController PotionController { get { return EncounterCardWithLoot.PotionController; } }
		public bool HasSkillReward { get { return EncounterCardWithLoot.HasSkillReward; } }
		public bool HasPotionReward { get { return EncounterCardWithLoot.HasPotionReward; } }
		public int ExperiencePoints { get { return EncounterCardWithLoot.ExperiencePoints; } }
		public IEnumerable<LootType> LootTypeChoices { get { return _lootTypeChoices; } }
		public LootType? SelectedLootType { get; private set; }

		public ClaimLootActivation(GameController gameController, BaseController source, 
			IEnumerable<HeroCardController> decisionMakers, EncounterCardController cardWithLoot)
			:base(gameController, source, decisionMakers, null, false, false, null)
			
		{
			EncounterCardWithLoot = cardWithLoot;

			// The list is built here only, so LootTypeChoices does not track later changes to the
			// card.
			CreateLootTypeChoices();
		}

		private void CreateLootTypeChoices() {
			_lootTypeChoices = new List<LootType>();

			_lootTypeChoices.Add(LootType.Experience);

			if (EncounterCardWithLoot.CanClaimLootAsItem()) {
				_lootTypeChoices.Add(LootType.Item);
			}

			if (EncounterCardWithLoot.CanClaimLootAsSkillOrPotion()) {
				_lootTypeChoices.Add(LootType.SkillOrPotion);
			}
		}

		public bool CanAnyHeroTakeLootAsSkill()
		{
			bool canTakeAsSkillOrPotion = EncounterCardWithLoot.CanClaimLootAsSkillOrPotion();
			// Both the card and at least one decision maker must allow it. With no heroes, Any
			// returns false.
			return canTakeAsSkillOrPotion && HeroCardControllers.Any((h) => CanHeroTakeLootAsSkill(h));
		}

		public bool CanAnyHeroTakeLootAsItem()
		{
			return EncounterCardWithLoot.CanClaimLootAsItem();
		}
		/// <summary>
		/// The hero argument is not consulted, so every hero gets the same answer: whether the card
		/// carries a skill reward.
		/// </summary>
		public bool CanHeroTakeLootAsSkill(HeroCardController hero)
		{
			if (!HasSkillReward) {
				return false;
			}

			return true;
		}

		public bool CanHeroesTakeLootAsPotion()
		{
			if (!EncounterCardWithLoot.CanClaimLootAsSkillOrPotion()) {
				return false;
			}

			if (!HasPotionReward) {
				return false;
			}

			// A null PotionController skips the identified check, so the method then returns true.
			if (PotionController != null && IsPotionIdentified(PotionController.Identifier)) {
				return false;
			}

			return true;
		}

		public void GiveInfo(LootType lootType)
		{
			// SkillOrPotion is accepted if either the skill path or the potion path is open. A
			// refused call returns early and leaves any earlier valid pick in SelectedLootType.
			// Experience is never refused.
			if (lootType == LootType.SkillOrPotion
				&& !CanAnyHeroTakeLootAsSkill() && !CanHeroesTakeLootAsPotion()) {
				Log.Warning("View called GiveInfo() with LootType.SkillOrPotion, but there are no heroes that can take it as a skill or potion.");
				return;
			}

			if (lootType == LootType.Item && !CanAnyHeroTakeLootAsItem()) {
				Log.Warning("View called GiveInfo() with LootType.Item, but there are no heroes that can take it as an item.");
				return;
			}

			SelectedLootType = lootType;
		}

		public override void DoActivation()
		{
			// Deactivates first, even when no loot type was chosen and only a warning follows.
			DeactivateSelf();

			if (SelectedLootType != null) {
				switch (SelectedLootType) {
					case LootType.Item:
						TryToGainItem(EncounterCardWithLoot);
						break;
					case LootType.SkillOrPotion:
						// The skill wins when a card has both a skill and a potion reward.
						if (HasSkillReward) {
							TryToGainSkill(EncounterCardWithLoot);
						} else if (HasPotionReward) {
							IdentifyPotion(EncounterCardWithLoot);
						}
						break;
					case LootType.Experience:
						GainExperiencePoints(EncounterCardWithLoot, GainExperiencePointsReason.ClaimingLootAsExperience,
							false);
						break;
					default:
						Log.Warning("ClaimLootActivation has no implementation for what to with LootType: " + SelectedLootType.Value);
						break;
				}
			} else {
				Log.Warning("View called ClaimLootActivation.Proceed() but did not provide a LootType via GiveInfo().");
			}
		}

		public override string ToFriendlyString()
		{
			string items = Items.ToCommaList();
			// When the card has no skill reward, the potion's title is shown instead.
			string skillText = HasSkillReward ? "skill (" + SkillController.Title + ")" : "potion (" + PotionController.Title + ")";
			int xp = ExperiencePoints;
			
			return $"Claim the loot as an item ({items}), for its {skillText}, or as experience ({xp}).";
		}
	}
}
