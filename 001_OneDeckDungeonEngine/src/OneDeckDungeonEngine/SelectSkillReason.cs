/*
 * The only reason to select a skill; it is also the default.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
    public enum SelectSkillReason
    {
        UseSkillWithoutPaying,
    }
}
