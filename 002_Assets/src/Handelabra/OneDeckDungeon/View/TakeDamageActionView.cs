/*
 * Animates damage dealt to a hero or the boss by flying dummy damage tokens from the view that
 * caused it to the real tokens on the target's card. DidPerformAction runs the animation only when
 * damage is above zero or the hero is Caliana; otherwise it finishes the action at once.
 * AnimateAction picks a source transform from the damage reason and adds the tokens to the target
 * card. It then flies one dummy per token with staggered delays, revealing each real token as its
 * dummy lands. Consequence damage also plays one damage animation per die type involved.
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


    public class TakeDamageActionView : GameActionView
    {
        public HeroesPanel HeroesPanel;
        public ConsequencesPanel EncounterConsequencesPanel;
        public ConsequencesPanel BossConsequencesPanel;
        public EncounterPanel EncounterPanel;
        public ExplorationPanel ExplorationPanel;
        public BossFightPanel BossFightPanel;
        public HourglassView HourglassView;
        public ResistPoisonPanel ResistPoisonPanel;

        public override void DidPerformAction(GameAction action)
        {
            TakeDamageAction takeDamageAction = action as TakeDamageAction;

            ODDSocialHelper.CheckTakeDamageAction(takeDamageAction);

            // Caliana is animated even at zero damage because AnimateAction then shows her
            // original amount.
            if (takeDamageAction.AmountOfDamage > 0 || (takeDamageAction.HeroTakingDamage != null && takeDamageAction.HeroTakingDamage.Identifier == Constants.CalianaHeroIdentifier))
            {
                StartCoroutine(AnimateThenFinishProcessing(AnimateAction(takeDamageAction), action));
            }
            else
            {
                FinishProcessingGameAction(action);
            }
        }

        IEnumerator AnimateAction(TakeDamageAction damage)
        {
            Transform sourceParent = null;

            // sourceParent stays null when no source view applies; the tokens are then added with
            // the second argument true and nothing flies.
            switch (damage.TakeDamageReason)
            {
                case TakeDamageReason.StrikingTheBoss:
                    sourceParent = BossConsequencesPanel.transform;
                    break;
                case TakeDamageReason.SufferingConsequences:
                    if (damage.GameController.IsCurrentChallengeBoss())
                    {
                        sourceParent = BossConsequencesPanel.transform;
                    }
                    else
                    {
                        sourceParent = EncounterConsequencesPanel.transform;
                    }
                    break;
                case TakeDamageReason.Effect:
                    // Heroic feats are checked first, then encounter-card owners, then dungeon
                    // floors.
                    if (damage.SourceEffectController is HeroicFeatController)
                    {
                        var source = damage.SourceEffectController as HeroicFeatController;
                        var view = HeroesPanel.FindHeroicFeatView(source);
                        sourceParent = view.transform;
                    }
                    else if (damage.SourceEffectController.OwnerCardController is EncounterCardController)
                    {
                        sourceParent = EncounterPanel.CardView.ChallengeView.FoeEffectView.transform;
                    }
                    else if (damage.SourceDungeonFloorController != null)
                    {
                        var floor = damage.SourceDungeonFloorController;

                        // With no current challenge the floor card is shown on the exploration
                        // panel, otherwise on the encounter panel.
                        if (damage.GameController.CurrentChallengeController == null)
                        {
                            sourceParent = ExplorationPanel.DungeonCardPanel.ChallengeView.FindFloorEffectView(floor).transform;
                        }
                        else
                        {
                            sourceParent = EncounterPanel.DungeonCardView.ChallengeView.FindFloorEffectView(floor).transform;
                        }
                    }
                    else
                    {
                        Debug.LogWarning($"Unhandled TakeDamage source effect: {damage.SourceEffectController}");
                        Debug.LogWarning($"Owner: {damage.SourceEffectController.OwnerController}");
                    }
                    break;
                case TakeDamageReason.StairsTokens:
                    sourceParent = HourglassView.StairsCardView.transform;
                    break;
                case TakeDamageReason.FailedPoisonRoll:
                    sourceParent = ResistPoisonPanel.DieLocation;
                    break;
                // Any other reason logs a warning and pauses play in the editor, leaving
                // sourceParent null.
                default:
                    Debug.LogWarning($"Unhandled TakeDamageReason: {damage.TakeDamageReason}");
                    // Can happen if damage taken due to conditional damage
                    Debug.Break();
                    break;
            }

            CardView cardView = null;

            if (damage.HeroTakingDamage != null)
            {
                cardView = HeroesPanel.FindHeroPanel(damage.HeroTakingDamage);
            }
            else if (damage.BossTakingDamage != null)
            {
                cardView = BossFightPanel.DungeonCardView;
            }

            cardView.AddDamageTokens(damage.AmountOfDamage, sourceParent == null, damage);

            // Waits one frame so the tokens just added are present before their positions are read
            // below.
            yield return null;

            // Only play damage animation if there's a panel to damage from.
            if (sourceParent != null)
            {

                float delay = 0f;

                int amount = damage.AmountOfDamage;

                // Caliana still shows her original damage when it was reduced to 0
                if (damage.AmountOfDamage == 0 && damage.HeroTakingDamage != null && damage.HeroTakingDamage.Identifier == Constants.CalianaHeroIdentifier)
                {
                    amount = damage.OriginalAmountOfDamage;
                }

                for (int i = 0; i < amount; i++)
                {
                    var dummyToken = GameObject.Instantiate(cardView.DamageTokenPrefab, sourceParent);

                    // need to enable the dummy (which is a prefab)
                    dummyToken.SetActive(true);

                    // Must add a canvas to enable sorting
                    // Must be overridden to appear over animating panel
                    var canvas = dummyToken.AddComponent<Canvas>();
                    canvas.overrideSorting = true;
                    canvas.sortingOrder = 50;

                    // The new tokens are the last amount children of DamageTokenParent: with 5
                    // children and an amount of 2, dummies 0 and 1 target children 3 and 4.
                    var destTokenIndex = cardView.DamageTokenParent.childCount - amount + i;
                    var destToken = cardView.DamageTokenParent.GetChild(destTokenIndex);

                    // Each dummy starts DamageIconMoveInterval after the previous one, with a
                    // sound as it starts; on landing, the real token's image is turned on and the
                    // dummy is destroyed.
                    var tween = dummyToken.transform.DOMove(destToken.transform.position, GameConstants.DamageIconMoveDuration).SetDelay(delay);
                    tween.OnStart(() =>
                    {
                        EffectsHelper.PlayEffect("MovePiece");
                    });
                    tween.OnComplete(() =>
                    {
                        if (damage.TakeDamageReason == TakeDamageReason.StrikingTheBoss)
                        {
                            EffectsHelper.PlayEffect("StrikeBoss");
                        }
                        destToken.GetComponent<Image>().enabled = true;
                        Destroy(dummyToken.gameObject);
                    });
                    delay += GameConstants.DamageIconMoveInterval;

                    // Remove from the hourglass
                    if (damage.TakeDamageReason == TakeDamageReason.StairsTokens)
                    {
                        HourglassView.StairsCardView.RemoveDamageTokens(3);
                    }
                }

                // This covers only the staggered starts: with 3 tokens and an interval of 0.1 it
                // waits 0.3 seconds while the last dummy, started at 0.2, is still in flight.
                yield return new WaitForSeconds(delay);
            }



            // Caliana's zero-damage case gets no extra wait after the stagger.
            if (damage.AmountOfDamage > 0)
            {
                if (damage.IsSufferingConsequences)
                {
                    var suffer = damage.Source as SufferConsequencesAction;
                    // Gives one entry per distinct die type among the boxes that dealt wounds; a
                    // box without its own die type falls back to the current peril option's die
                    // type, and null types are skipped below.
                    var types = suffer.ChallengeBoxesCausingConsequences.Where(c => c.ConsequenceWounds > 0).Select(c => c.DieType ?? c.GameController.CurrentPerilOptionDieType).Distinct();

                    foreach (var type in types)
                    {
                        if (type != null)
                        {
                            // The animations run concurrently, and a single wait of
                            // AgilityDamageDuration then covers them all.
                            StartCoroutine(cardView.ShowDamageAnimation((Engine.DieType)type));
                        }
                    }

                    yield return new WaitForSeconds(cardView.AgilityDamageDuration);
                }
                // Wait for some tokens to animate
                else if (sourceParent != null)
                {
                    // Gives the last dummy token time to land before the action finishes.
                    yield return new WaitForSeconds(GameConstants.DamageIconMoveDuration);
                }
            }
        }
    }
}
