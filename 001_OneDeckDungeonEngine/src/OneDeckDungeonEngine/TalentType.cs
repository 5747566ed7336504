/*
 * Four kinds of talent; an unset value reads as BasicSkill.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
    public enum TalentType
    {
        BasicSkill,
        Skill,
        ExtraPotion,
        ExtraHealth,
    }
}
