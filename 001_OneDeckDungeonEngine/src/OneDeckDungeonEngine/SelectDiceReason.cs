/*
 * Why dice are selected; the members count up implicitly from zero, so RollingDice is the default.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
    public enum SelectDiceReason
    {
        RollingDice,
        IncreaseDice,
        HeroicFeatDiceToRoll,
        DiscardDice,
        ChangeDice,
        RerollDice,
        SwapDiceValues,
        ExileDice
    }
}
