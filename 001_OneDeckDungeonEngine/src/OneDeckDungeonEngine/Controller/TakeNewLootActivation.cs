/*
 * Lets one hero take an encounter card's loot. The activation lists that hero as its only decision
 * maker. When resolved, it hands the card to the game controller as either an item or a skill,
 * depending on the loot type.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class TakeNewLootActivation : Activation
	{
		public HeroCardController HeroGainingLoot { get; private set; }

		public EncounterCardController EncounterCardWithLoot { get; private set; }

		public LootType LootType { get; private set; }

		public TakeNewLootActivation(GameController gameController, BaseController source, HeroCardController heroGainingLoot, EncounterCardController lootCard, LootType lootType, Action<Activation> response = null)
			: base(gameController, source, heroGainingLoot.ToEnumerable(), response, false, false, null)
		{
            HeroGainingLoot = heroGainingLoot;
            EncounterCardWithLoot = lootCard;
            LootType = lootType;
		}

        public override void DoActivation()
        {
            // Removes this activation first; the pending conversion choices are cancelled next,
            // and the loot is granted last.
            DeactivateSelf();

            //Cancel any pending choice of an item or skill to convert into experience
            this.Deactivate(a => a is SelectCardActivation && (((SelectCardActivation)a).SelectCardReason == SelectCardsReason.ConvertingItemToExperience
                                                             || ((SelectCardActivation)a).SelectCardReason == SelectCardsReason.ConvertingSkillToExperience));

            // Only Item and SkillOrPotion grant anything; any other loot type just logs a warning.
            if (LootType == LootType.Item)
            {
                GameController.GainItem(this, HeroGainingLoot, EncounterCardWithLoot);
            }
            else if (LootType == LootType.SkillOrPotion)
            {
                GameController.GainSkill(this, HeroGainingLoot, EncounterCardWithLoot);
            }
            else
            {
                Log.Warning("TakeNewLootActivation.Proceed() was called with an invalid LootType: " + LootType);
            }
        }

		public override string ToFriendlyString()
		{
			return HeroGainingLoot.Title + " takes " + EncounterCardWithLoot.Title + " as " + LootType + ".";
		}

		//end class
	}
	//end namespace
}
