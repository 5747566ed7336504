/*
 * Three kinds of loot: an item, a skill or potion, or experience.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
    public enum LootType
    {
        Item,
        SkillOrPotion,
        Experience,
    }
}
