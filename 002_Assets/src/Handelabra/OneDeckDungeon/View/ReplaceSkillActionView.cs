/*
 * Animates the replacement of a skill on a hero card. WillPerformAction sets PreventRefreshing on
 * the skill's view before the action runs. DidPerformAction then runs AnimateAction through
 * AnimateThenFinishProcessing. That coroutine spawns particles at the card's bottom edge and fades
 * the card's text and images out. It then clears PreventRefreshing, reconfigures the view from the
 * replaced skill's controller and fades everything back in.
 */
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class ReplaceSkillActionView : GameActionView
    {
        public HeroesPanel HeroesPanel;
        public GameObject ParticlePrefab;

        public override void WillPerformAction(GameAction action)
        {
            var replace = action as ReplaceSkillAction;
            // Both methods find the view by SkillControllerBeingReplaced. If no view is found, the
            // flag is not set here and the later animation is skipped, leaving only the sound.
            var skillBeingReplaced = HeroesPanel.FindSkillView(replace.SkillControllerBeingReplaced);
            if (skillBeingReplaced != null)
            {
                skillBeingReplaced.PreventRefreshing = true;
            }
        }

        public override void DidPerformAction(GameAction action)
        {
            var replace = action as ReplaceSkillAction;
            StartCoroutine(AnimateThenFinishProcessing(AnimateAction(replace), action));
        }

        private IEnumerator AnimateAction(ReplaceSkillAction replace)
        {
            EffectsHelper.PlayEffect("ReplaceSkill", true);

            var skillView = HeroesPanel.FindSkillView(replace.SkillControllerBeingReplaced);
            if (skillView != null)
            {
                Debug.Log($"ReplaceSkillActionView refreshing skill", skillView);

                // Play an animation
                var particles = Instantiate(ParticlePrefab);
                var rt = skillView.GetComponent<RectTransform>();
                Vector3[] worldCorners = new Vector3[4];
                rt.GetWorldCorners(worldCorners);
                // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so x is
                // the horizontal center and y the bottom edge. Corners at x 100 and 300 put the
                // particles at x 200.
                float x = (worldCorners[0].x + worldCorners[2].x) / 2;
                float y = worldCorners[0].y;
                particles.transform.position = new Vector3(x, y, 0);
                
                // Fade out
                float duration = 1.5f;
                float fadeDuration = duration / 3;
                var fadeGraphics = new Graphic[]
                {
                    skillView.TitleLabel,
                    skillView.BodyLabel,
                    skillView.SquiggleImage,
                    skillView.MagicCostImage,
                    skillView.MagicCostLabel,
                };
                foreach (var graphic in fadeGraphics)
                {
                    graphic.DOFade(0f, fadeDuration);
                }
                // Waits 1 second, two fade lengths of the 1.5 total. The 0.5-second fade-out
                // finishes and the card stays hidden another 0.5 seconds before it changes.
                yield return new WaitForSeconds(fadeDuration * 2);

                // Change the skill
                skillView.PreventRefreshing = false;
                skillView.Configure(replace.SkillControllerBeingReplaced, true);

                // Fade it back in
                foreach (var graphic in fadeGraphics)
                {
                    graphic.DOFade(1f, fadeDuration);
                }
                yield return new WaitForSeconds(fadeDuration);
            }
        }
    }
}
