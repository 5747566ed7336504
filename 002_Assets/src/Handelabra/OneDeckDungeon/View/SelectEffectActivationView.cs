/*
 * Routes a SelectEffectActivation to the view of the skill, heroic feat or potion it comes from.
 * That view shows the choices and reports the picked one to the activation before it proceeds.
 * When the activation is enabled, the screen is dimmed and the enclosing scroll list is tweened
 * toward the view. Deactivate and SetEnabled look the view up the same way, then tell it to cancel
 * or to refresh its enabled state.
 */
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine.Controller;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class SelectEffectActivationView : ActivationView
    {
        public HeroesPanel HeroesPanel;
        public DimmingPanel DimmingPanel;
        public PotionPanel PotionPanel;

        public override void Activate(Activation activation)
        {
            var selectEffect = activation as SelectEffectActivation;

            var skillView = FindSkillView(selectEffect);

            if (skillView != null)
            {
                if (activation.IsEnabled)
                {
                    DimmingPanel.Show();

                    // scroll to make skill view visible

                    var scrollRect = skillView.transform.GetComponentInParent<ScrollRect>();
                    if (scrollRect != null)
                    {
                        // Difference between the content origin and the skill view in the scroll
                        // rect's local space; the tween sets the content's anchored y to this
                        // difference over 0.2 seconds.
                        var localPosition = (Vector2)scrollRect.transform.InverseTransformPoint(scrollRect.content.transform.position)
                                            - (Vector2)scrollRect.transform.InverseTransformPoint(skillView.transform.position);

                        Vector2 newAnchoredPosition = scrollRect.content.anchoredPosition;
                        newAnchoredPosition.y = localPosition.y;
                        scrollRect.content.DOAnchorPosY(localPosition.y, 0.2f);
                    }
                }

                skillView.ConfigureWithSelectEffectActivation(selectEffect, choice =>
                {
                    selectEffect.GiveInfo(choice);
                    ProceedWithActivation(selectEffect);
                });
            }
            else
            {
                // With no matching view, the error is logged and Debug.Break pauses the editor; no
                // choice callback is installed, so the activation is not proceeded from here.
                Debug.LogError("Unhandled SelectEffectActivation source: " + selectEffect.Source);
                Debug.Break();
            }
        }

        /// <summary>
        /// Checks the source chain in priority order: any SkillController wins over a
        /// HeroicFeatController, which wins over a PotionController. Returns null when none is
        /// present or the panel has no view for it.
        /// </summary>
        SkillView FindSkillView(SelectEffectActivation selectEffect)
        {
            SkillView skillView = null;
            var sources = selectEffect.GetSourcesRecursive();

            var skillSource = sources.FirstOrDefault(s => s is SkillController);

            if (skillSource != null)
            {
                skillView = HeroesPanel.FindSkillView(skillSource as SkillController);
            }
            else
            {
                var heroicFeatSource = sources.FirstOrDefault(s => s is HeroicFeatController);

                if (heroicFeatSource != null)
                {
                    skillView = HeroesPanel.FindHeroicFeatView(heroicFeatSource as HeroicFeatController);
                }
                else
                {
                    var potionSource = sources.FirstOrDefault(s => s is PotionController);

                    if (potionSource != null)
                    {
                        skillView = PotionPanel.FindPotionView(potionSource as PotionController);
                    }
                }

            }

            return skillView;
        }

        public override bool Deactivate(Activation activation)
        {
            var skillView = FindSkillView(activation as SelectEffectActivation);

            if (skillView != null)
            {
                skillView.CancelSelectEffectActivation();
                DimmingPanel.Hide();
            }

            return true;
        }

        public override void SetEnabled(Activation activation, bool enabled)
        {
            var selectEffect = activation as SelectEffectActivation;
            var skillView = FindSkillView(selectEffect);

            if (skillView != null)
            {
                skillView.UpdateSelectEffectActivationEnabled(selectEffect);
            }
        }
    }
}
