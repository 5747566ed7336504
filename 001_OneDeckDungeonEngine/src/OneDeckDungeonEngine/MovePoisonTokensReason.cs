/*
 * Names the cause of each poison token move; unset values read as SufferingConsequences.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
    public enum MovePoisonTokensReason
    {
        SufferingConsequences,
        ResistingPoison,
        Effect,
        Debug,
        InsteadOfHealingDamage,
    }
}
