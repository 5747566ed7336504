/*
 * Values are set explicitly, so reordering these members keeps their numbers.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
    public enum SelectDieTypeReason
    {
        RerollDice = 0,
        RollDice = 1,
        ChangeBoxColor = 2,
    }
}
