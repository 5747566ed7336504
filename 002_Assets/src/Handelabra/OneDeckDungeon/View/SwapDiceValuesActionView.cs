/*
 * Declares a view for swapping dice values that adds nothing to GameActionView.
 */
namespace Handelabra.OneDeckDungeon.View
{
    public class SwapDiceValuesActionView : GameActionView
    {
    }
}
