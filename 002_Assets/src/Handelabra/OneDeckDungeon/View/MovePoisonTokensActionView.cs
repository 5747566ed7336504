/*
 * Animates poison tokens moving to or from a hero card, or between other panels, after a
 * move-poison action. DidPerformAction hands the AnimateAction coroutine to
 * AnimateThenFinishProcessing. AnimateAction uses the move's reason to pick a source panel that
 * new token copies fly out of, a target transform that tokens fly to, or both. It then updates the
 * hero card: it adds tokens to it, or flies the removed tokens to the target and then removes
 * them. If a source panel was picked, copies of the prefab fly to the hero's new tokens or to the
 * target. Finally it refreshes the dice supply and, if hidden, the resist-poison panel.
 */
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class MovePoisonTokensActionView : GameActionView
    {
        public HeroesPanel HeroesPanel;
        public ConsequencesPanel EncounterConsequencesPanel;
        public ConsequencesPanel BossConsequencesPanel;
        public DiceSupplyPanel DiceSupplyPanel;
        public ResistPoisonPanel ResistPoisonPanel;
        public PotionPanel PotionPanel;
        public GameObject PoisonTokenPrefab;
        public ExplorationPanel ExplorationPanel;
        public BossFightPanel BossFightPanel;

        public override void DidPerformAction(GameAction action)
        {
            var move = action as MovePoisonTokensAction;
            StartCoroutine(AnimateThenFinishProcessing(AnimateAction(move), action));
        }

        private IEnumerator AnimateAction(MovePoisonTokensAction move)
        {
            Transform sourceParent = null;
            Transform target = null;

            // These two flags choose the hero branch below; if both were true, only the add branch
            // would run because it is tested first.
            bool addTokensToHero = move.ToLocationController.OwnerHeroCardController != null;
            bool removeTokensFromHero = move.FromLocationController.OwnerHeroCardController != null;

            Debug.Log($"MovePoisonTokensAction: {move.MovePoisonTokensReason}");

            // sourceParent is where the creation animation starts and target is where tokens fly
            // to. Either may stay null, which skips the matching animation further down.
            switch (move.MovePoisonTokensReason)
            {
                case MovePoisonTokensReason.SufferingConsequences:
                    // During a boss challenge the tokens come from the boss's consequences panel,
                    // otherwise from the encounter's.
                    sourceParent = move.GameController.IsCurrentChallengeBoss() ? BossConsequencesPanel.transform : EncounterConsequencesPanel.transform;
                    break;
                case MovePoisonTokensReason.ResistingPoison:
                    target = ResistPoisonPanel.DieLocation;
                    break;
                case MovePoisonTokensReason.InsteadOfHealingDamage:               
                    // A potion among the action's sources wins over a skill. If neither is found,
                    // target stays null and the removed tokens disappear without flying anywhere.
                    var sources = move.GetSourcesRecursive();
                    var potionSource = sources.Where(s => s is PotionController).FirstOrDefault();
                    if (potionSource != null)
                    {
                        target = PotionPanel.FindPotionView(potionSource as PotionController).transform;
                    }
                    else
                    {
                        var skillSource = sources.Where(s => s is SkillController).FirstOrDefault();
                        if (skillSource != null)
                        {
                            target = HeroesPanel.FindSkillView(skillSource as SkillController).transform;
                        }
                    }
                    break;
                case MovePoisonTokensReason.Effect:
                    // Only a move from the general supply to out of game animates here. If neither
                    // a floor nor a boss effect caused it and no hero card is involved, target
                    // stays null and nothing flies.
                    if (move.FromLocationController.IsGeneralSupply && move.ToLocationController.IsOutOfGame)
                    {
                        sourceParent = DiceSupplyPanel.transform;
                        if (move.SourceDungeonFloorController != null)
                        {
                            var floorController = move.SourceDungeonFloorController;
                            target = ExplorationPanel.DungeonCardPanel.ChallengeView.FindFloorEffectView(floorController).transform;
                        }
                        else if (move.SourceEffectController.OwnerBossController != null)
                        {
                            target = BossFightPanel.EffectPanel.transform;
                        }
                    }
                    break;
                default:
                    Debug.LogWarning($"Unhandled MovePoisonTokensReason: {move.MovePoisonTokensReason}");
                    // Debug.Break pauses play in the editor. Both locations stay null, so the hero
                    // card still updates but no tokens fly.
                    Debug.Break();
                    break;
            }

            HeroCardView cardView = null;
            if (addTokensToHero)
            {
                cardView = HeroesPanel.FindHeroPanel(move.ToLocationController.OwnerHeroCardController);
                // The second argument is true only when no source panel was picked. When one was,
                // the creation loop below enables each new token's Image as its copy arrives.
                cardView.AddPoisonTokens(move.PoisonTokensActuallyMoved, sourceParent == null);
                
            }
            else if (removeTokensFromHero)
            {
                cardView = HeroesPanel.FindHeroPanel(move.FromLocationController.OwnerHeroCardController);

                // Animate the destruction of the tokens
                if (target != null)
                {
                    float delay = 0;
                    var parent = cardView.PoisonTokenParent;
                    for (int i = 0; i < move.PoisonTokensActuallyMoved; i++)
                    {
                        // Takes tokens from the end of the child list. With 5 tokens and 2 moved,
                        // i = 0 and 1 pick children 4 and 3.
                        var token = parent.GetChild(parent.childCount - 1 - i);
                        // A Canvas with overrideSorting and order 50 draws the flying token above
                        // the surrounding UI.
                        var canvas = token.gameObject.AddComponent<Canvas>();
                        canvas.overrideSorting = true;
                        canvas.sortingOrder = 50;
                        var tween = token.transform.DOMove(target.position, GameConstants.DamageIconMoveDuration)
                            .SetDelay(delay);
                        token.transform.DOScale(0.5f, GameConstants.DamageIconMoveDuration)
                            .SetDelay(delay);
                        tween.OnStart(() =>
                        {
                            EffectsHelper.PlayEffect("MovePiece", true);
                        });
                        // Starts are staggered by one interval. With 3 tokens the last one starts
                        // after 2 intervals and delay ends at 3, so the wait below covers every
                        // tween.
                        delay += GameConstants.DamageIconMoveInterval;
                    }

                    yield return new WaitForSeconds(delay + GameConstants.DamageIconMoveDuration);

                }

                // Runs only after the fly-out wait, so the tweened tokens are removed once their
                // moves are done.
                cardView.RemovePoisonTokens(move.PoisonTokensActuallyMoved);
            }

            // Lets one frame pass after the hero card changes, before the positions of its new
            // tokens are read below.
            yield return null;

            // Animate the creation of the tokens
            if (sourceParent != null)
            {
                if (cardView != null || target != null)
                {
                    float delay = 0;
                    for (int i = 0; i < move.PoisonTokensActuallyMoved; i++)
                    {
                        // Create a dummy token and move it to its destination
                        var dummyToken = Instantiate(PoisonTokenPrefab, sourceParent);
                        dummyToken.SetActive(true);
                        var canvas = dummyToken.AddComponent<Canvas>();
                        canvas.overrideSorting = true;
                        canvas.sortingOrder = 50;
                        // Declared inside the loop, so each OnComplete closure keeps its own image
                        // and dummy token.
                        Image destTokenImage = null;
                        if (cardView != null)
                        {
                            // The new tokens are the last children. With 5 children after adding
                            // 2, i = 0 and 1 give indices 3 and 4.
                            var index = cardView.PoisonTokenParent.childCount - move.PoisonTokensActuallyMoved + i;
                            target = cardView.PoisonTokenParent.GetChild(index);
                            destTokenImage = target.GetComponent<Image>();
                        }
                        var tween = dummyToken.transform.DOMove(target.position, GameConstants.DamageIconMoveDuration)
                            .SetDelay(delay);
                        tween.OnStart(() =>
                        {
                            EffectsHelper.PlayEffect("MovePiece", true);
                        });
                        tween.OnComplete(() =>
                        {
                            // Destroy the dummy token and show the real one
                            if (destTokenImage != null)
                            {
                                destTokenImage.enabled = true;
                            }
                            Destroy(dummyToken.gameObject);
                        });
                        delay += GameConstants.DamageIconMoveInterval;
                    }

                    yield return new WaitForSeconds(delay + GameConstants.DamageIconMoveDuration);
                }
            }
            

            // The dice supply is refreshed after every move, but the resist-poison panel only
            // while it is hidden.
            DiceSupplyPanel.Configure(move.GameController.GeneralSupply);
            if (!ResistPoisonPanel.gameObject.activeSelf)
            {
                ResistPoisonPanel.Configure(move.GameController);
            }
        }
    }
}
