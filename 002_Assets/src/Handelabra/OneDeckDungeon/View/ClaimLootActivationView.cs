/*
 * Shows the loot claim choices in the LootPanel. Picking a loot type hands it to the activation
 * through GiveInfo, and the activation then proceeds. When Item is among the choices, each active
 * hero panel shows its item popouts, and Deactivate hides them again.
 */
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class ClaimLootActivationView : ActivationView
    {
        public LootPanel LootPanel;
        public HeroesPanel HeroesPanel;

        public override void Activate(Activation activation)
        {
            ClaimLootActivation claim = activation as ClaimLootActivation;
            LootPanel.ConfigureWithActivation(claim, (type) =>
            {
                claim.GiveInfo(type);
                ProceedWithActivation(activation);
            });
            // Deactivate tests the same condition, so the popouts shown here are exactly the ones
            // hidden there.
            if(claim.LootTypeChoices.Contains(LootType.Item))
            {
                foreach(HeroPanel panel in HeroesPanel.ActiveHeroPanels)
                {
                    panel.ShowItemPopouts();
                }
            }
        }

        public override bool Deactivate(Activation activation)
        {
            ClaimLootActivation cla = activation as ClaimLootActivation;
            LootPanel.Deactivate(cla);
            if(cla.LootTypeChoices.Contains(LootType.Item))
            {
                foreach(HeroPanel panel in HeroesPanel.ActiveHeroPanels)
                {
                    panel.HideItemPopouts();
                }
            }
            return true;
        }

        public override void SetEnabled(Activation activation, bool enabled)
        {
            // The enabled flag is not passed on; the LootPanel receives the activation itself.
            LootPanel.UpdateActivationEnabled(activation as ClaimLootActivation);
        }
    }
}
