/*
 * Five kinds of game flow step, from state changes to heroic feats.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
    public enum FlowInfoType
    {
        ChangeState,
        RollDice,
        UseSkill,
        UsePotion,
        UseHeroicFeat,
    }
}
