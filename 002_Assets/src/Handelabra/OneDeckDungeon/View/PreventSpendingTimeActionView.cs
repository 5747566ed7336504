/*
 * A GameActionView subclass that overrides nothing and keeps the base handling.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class PreventSpendingTimeActionView : GameActionView
    {
    }
}
