/*
 * Animates a change in potion tokens as a coroutine. When the change came from leveling up or
 * converting experience, an icon first flies from the experience panel to the potion panel. A
 * change on a heroic feat then fills or empties that feat's token slots; any other change redraws
 * the shared potion panel from the game's count. The dice supply panel is reconfigured last in
 * every case.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;
using DG.Tweening;

using System.Collections;
using System.Collections.Generic;

using System.Linq;

namespace Handelabra.OneDeckDungeon.View
{
    public class AdjustPotionTokensActionView : GameActionView
    {
        public PotionPanel PotionPanel;
        public LevelPanel LevelPanel;
        public GameObject PotionIconPrefab;
        public HeroesPanel HeroesPanel;
        public DiceSupplyPanel DiceSupplyPanel;
        public float HeroicFeatIconScale;

        public override void DidPerformAction(GameAction action)
        {
            var trueAction = action as AdjustPotionTokensAction;

            // StartCoroutine returns at the coroutine's first yield, so the action is not finished
            // here but handed to AnimateThenFinishProcessing together with the animation.
            StartCoroutine(AnimateThenFinishProcessing(AnimateAction(trueAction), action));
        }

        private IEnumerator AnimateAction(AdjustPotionTokensAction adjust)
        {
            // search source chain for source types that actually cause the token flip
            var sources = adjust.GetSourcesRecursive();
            // Sources are searched recursively, so a token change nested several actions below a
            // level-up still plays the flight.
            if (sources.Any(s => s is LevelUpAction || s is ConvertExperienceToPotionAction))
            {
                // if flipping the token, show animation for the icon flying over
                var icon = Instantiate(PotionIconPrefab, PotionPanel.transform);
                icon.transform.position = LevelPanel.ExperiencePanel.transform.position;
                var flyIcon = icon.transform.DOMove(PotionPanel.TitleLabel.transform.position, GameConstants.PotionIconMoveDuration);

                // The wait matches the tween's duration, so the icon is destroyed only after its
                // flight.
                yield return new WaitForSeconds(GameConstants.PotionIconMoveDuration);

                Destroy(icon.gameObject);
            }

            var feat = adjust.AdjustOnHeroicFeatController;
            if (feat != null)
            {
                // adjustment is on a feat, show the tokens increase/decrease on the feat's portrait
                var view = HeroesPanel.FindHeroicFeatView(feat);

                if (adjust.PotionTokensAdjustment > 0)
                {
                    int numToAdd = adjust.PotionTokensAdjustment;

                    // increase in number, so add some tokens
                    foreach (var slot in view.PotionTokens)
                    {
                        if (!slot.gameObject.activeSelf)
                        {
                            // found an empty slot, fly the icon in, and activate slot when done
                            var icon = Instantiate(PotionIconPrefab, PotionPanel.TitleLabel.transform);

                            // The scale and move tweens run together over the same duration.
                            icon.transform.DOScale(HeroicFeatIconScale, GameConstants.PotionIconMoveDuration);
                            var flyIcon = icon.transform.DOMove(slot.transform.position, GameConstants.PotionIconMoveDuration);

                            yield return new WaitForSeconds(GameConstants.PotionIconMoveDuration);

                            Destroy(icon.gameObject);
                            slot.gameObject.SetActive(true);

                            numToAdd--;

                            if (numToAdd <= 0)
                            {
                                break;
                            }
                        }
                    }
                }
                else if(adjust.PotionTokensAdjustment < 0)
                {
                    int numToRemove = -adjust.PotionTokensAdjustment;

                    // Removal walks from the last slot to the first and turns active ones off at
                    // once, with no animation; an adjustment of -1 with [on, on, off] turns off
                    // slot 1.
                    for (int x = view.PotionTokens.Length - 1; x >= 0; x--)
                    {
                        var slot = view.PotionTokens[x];

                        if (slot.gameObject.activeSelf)
                        {
                            slot.gameObject.SetActive(false);

                            numToRemove--;

                            if (numToRemove <= 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // common panel is adjusting
                PotionPanel.UpdateTokens(adjust.GameController.NumberOfPotionTokens);
            }

            DiceSupplyPanel.Configure(adjust.GameController.GeneralSupply);
        }
    }
}
