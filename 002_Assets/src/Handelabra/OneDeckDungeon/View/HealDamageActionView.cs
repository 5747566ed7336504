/*
 * Animates healing by flying damage tokens off the healed card toward what caused the heal, then
 * removing that many tokens from the card. The destination is a potion button or skill view found
 * among the action's sources for a hero, or the boss effect label for a boss. When no destination
 * is found, the tokens are removed without animation.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class HealDamageActionView : GameActionView
    {
        public HeroesPanel HeroesPanel;

        public BossFightPanel BossFightPanel;

        public PotionPanel PotionPanel;

        public override void DidPerformAction(GameAction action)
        {
            var heal = action as HealDamageAction;
            StartCoroutine(AnimateThenFinishProcessing(AnimateAction(heal), heal));
        }

        IEnumerator AnimateAction(HealDamageAction heal)
        {
            Debug.LogFormat("HealDamageAction: Amount {0} Hero {1} Source {2}", heal.AmountOfHealing, heal.HeroBeingHealed, heal.Source);
            // Zero or negative healing leaves the card untouched.
            if (heal.AmountOfHealing > 0)
            {
                var cardView = default(CardView);
                var tokenTarget = default(Transform);

                if (heal.HeroBeingHealed != null)
                {
                    cardView = HeroesPanel.FindHeroPanel(heal.HeroBeingHealed);

                    // find source of healing
                    // if a potion healed the hero, damage tokens should move from the potion button
                    var sources = heal.GetSourcesRecursive();

                    var source = sources
                        .Where(s => s is PotionController)
                        .FirstOrDefault();

                    if (source != null)
                    {
                        var potionController = source as PotionController;
                        var skillView = PotionPanel.FindPotionView(potionController);
                        tokenTarget = skillView.transform;
                    }
                    else
                    {
                        source = sources
                            .Where(s => s is SkillController)
                            .FirstOrDefault();

                        if (source != null)
                        {
                            var skillController = source as SkillController;
                            var skillView = HeroesPanel.FindSkillView(skillController);
                            tokenTarget = skillView.transform;
                        }
                    }
                    
                }

                // This is checked after the hero branch, so if both a hero and the boss are set,
                // the boss card and label win.
                if (heal.BossBeingHealed != null)
                {
                    cardView = BossFightPanel.DungeonCardView;
                    tokenTarget = BossFightPanel.DungeonCardView.BossEffectLabel.transform;
                }

                if (cardView != null && tokenTarget != null)
                {
                    float extraDelay = GameConstants.DamageIconMoveDuration;

                    // Tokens are taken from the last child backwards. With 3 tokens and 2 healing,
                    // indices 2 and 1 fly off; healing beyond the token count gives negative
                    // indices, which are skipped.
                    for (var i = 0; i < heal.AmountOfHealing; i++)
                    {
                        var index = cardView.DamageTokenParent.childCount - 1 - i;
                        if (index >= 0)
                        {
                            var token = cardView.DamageTokenParent.GetChild(index);
                            // move over everything else
                            var canvas = token.gameObject.AddComponent<Canvas>();
                            canvas.overrideSorting = true;
                            canvas.sortingOrder = 101;

                            EffectsHelper.PlayEffect("MovePiece");

                            // Any tween still running on the token is stopped first; the token
                            // then shrinks during the second half of its move.
                            token.DOKill();
                            token.DOMove(tokenTarget.position, GameConstants.DamageIconMoveDuration);
                            token.DOScale(0.01f, GameConstants.DamageIconMoveDuration / 2).SetDelay(GameConstants.DamageIconMoveDuration / 2);

                            yield return new WaitForSeconds(GameConstants.DamageIconMoveInterval);

                            extraDelay -= GameConstants.DamageIconMoveInterval;
                        }
                    }

                    // The loop waited one interval per animated token, so this tops the total up
                    // to the move duration, making the total the larger of the two. For example, 3
                    // tokens at 0.1 against a 0.5 move waits 0.3, then 0.2 more.
                    if (extraDelay > 0)
                    {
                        yield return new WaitForSeconds(extraDelay);
                    }

                    // Removes the full healing amount from the card, even when fewer tokens were
                    // animated.
                    cardView.RemoveDamageTokens(heal.AmountOfHealing);
                }
                else if (cardView != null)
                {
                    // With no destination, the tokens are removed at once.
                    cardView.RemoveDamageTokens(heal.AmountOfHealing);
                }
            }
        }
    }
}
