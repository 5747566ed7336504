/*
 * Hands a TakeNewLootActivation to the loot panel, whose callback proceeds with the activation,
 * and tells the panel to deactivate it when the activation ends.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class TakeNewLootActivationView : ActivationView
    {
        public LootPanel LootPanel;

        public override void Activate(Activation activation)
        {
            var take = activation as TakeNewLootActivation;
            LootPanel.ConfigureWithActivation(take, () => {
                ProceedWithActivation(take);
            });
        }

        public override bool Deactivate(Activation activation)
        {
            var take = activation as TakeNewLootActivation;
            LootPanel.Deactivate(take);

            return true;
        }
    }
}
