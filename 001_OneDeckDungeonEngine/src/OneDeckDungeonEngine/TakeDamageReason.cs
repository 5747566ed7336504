/*
 * Names why damage was taken; an unset reason reads as SufferingConsequences.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
    public enum TakeDamageReason
    {
        SufferingConsequences,
        Debugging,
        StairsTokens,
        Effect,
        StrikingTheBoss,
        FailedPoisonRoll,
        NotEnoughPoisonTokens,
    }
}
