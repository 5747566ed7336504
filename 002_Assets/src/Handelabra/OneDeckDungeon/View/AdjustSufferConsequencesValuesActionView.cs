/*
 * Action view for suffer-consequences adjustments; it adds no members to GameActionView.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{

    public class AdjustSufferConsequencesValuesActionView : GameActionView
    {
    }

}
