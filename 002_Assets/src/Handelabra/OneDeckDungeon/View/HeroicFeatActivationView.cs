/*
 * Runs a heroic feat on the matching skill view in the heroes panel, lifting that view over a
 * dimmed screen while the feat is available. Each method looks the view up again from the feat's
 * controller instead of keeping it between calls.
 */
using UnityEngine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class HeroicFeatActivationView : ActivationView
    {
        public HeroesPanel HeroesPanel;
        public DimmingPanel DimmingPanel;

        public override void Activate(Activation activation)
        {
            HeroicFeatActivation feat = activation as HeroicFeatActivation;

            SkillView view = HeroesPanel.FindHeroicFeatView(feat.HeroicFeatController);
            // Override sorting lets this view's canvas sort on its own rather than with its
            // parent, so it can stay visible over the dimming shown below.
            view.Canvas.overrideSorting = true;
            view.ConfigureWithActivation(feat, delegate
            {
                ProceedWithActivation(activation);
            });

            DimmingPanel.Show(true);
        }

        public override bool Deactivate(Activation activation)
        {
            HeroicFeatActivation feat = activation as HeroicFeatActivation;

            SkillView view = HeroesPanel.FindHeroicFeatView(feat.HeroicFeatController);
            view.CancelActivation(feat);
            DimmingPanel.Hide(true);
            // Sorting is switched back off so the view returns to its parent's ordering once the
            // dimming is gone.
            view.Canvas.overrideSorting = false;
            
            return true;
        }

        public override void SetEnabled(Activation activation, bool enabled)
        {
            HeroicFeatActivation feat = activation as HeroicFeatActivation;

            SkillView view = HeroesPanel.FindHeroicFeatView(feat.HeroicFeatController);
            view.SetActivationEnabled(activation, enabled, null);
            // Sorting and dimming both follow the flag: disabling restores normal ordering and
            // undims, and re-enabling restores the modal look.
            view.Canvas.overrideSorting = enabled;

            if (enabled)
            {
                DimmingPanel.Show(true);
            }
            else
            {
                DimmingPanel.Hide(true);
            }
        }
    }
}
