/*
 * A GameActionView subclass that overrides nothing and keeps the base handling.
 */
namespace Handelabra.OneDeckDungeon.View
{
    public class SkipStateActionView : GameActionView
    {
    }
}
