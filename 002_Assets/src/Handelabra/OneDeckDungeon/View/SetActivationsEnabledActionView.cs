/*
 * Applies the action's enabled flag to the view of each activation it lists, then finishes
 * processing at once without animation.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class SetActivationsEnabledActionView : GameActionView
    {
        public ActivationViewFactory ActivationViewFactory;

        public override void DidPerformAction(GameAction action)
        {
            var set = action as SetActivationsEnabledAction;
            foreach (var activation in set.ActivationsBeingSet)
            {
                var view = ActivationViewFactory.GetViewForActivation(activation, GameViewController);
                // Activations for which the factory returns no view are skipped.
                if (view != null)
                {
                    view.SetEnabled(activation, set.SetEnabled);
                }
            }
            FinishProcessingGameAction(action);
        }        
    }
}
