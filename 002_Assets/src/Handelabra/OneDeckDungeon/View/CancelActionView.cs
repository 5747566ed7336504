/*
 * Action view for cancel actions; it adds no members to GameActionView.
 */
namespace Handelabra.OneDeckDungeon.View
{

    public class CancelActionView : GameActionView
    {
    }

}
