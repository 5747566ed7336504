/*
 * Animates the spending of time for a SpendTimeAction. It picks a sequence from the action's
 * reason and hands it, with the action, to AnimateThenFinishProcessing. Most sequences fly
 * hourglass icons from the view that caused the cost to the HourglassView, then run
 * HourglassView.AnimateSpendTime for the same amount. The start-of-turn sequence instead slides a
 * panel across the screen and flies a fixed set of reusable icons. The first of those icons become
 * damage tokens bound for the stairs card. Start captures the icons' local positions, and each
 * turn restores them before animating.
 */
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class SpendTimeActionView : GameActionView
    {
        public ExplorationPanel ExplorationPanel;
        public HourglassView HourglassView;
        public ConsequencesPanel ConsequencesPanel;
        public HeroesPanel HeroesPanel;
        public EncounterPanel EncounterPanel;
        public PotionPanel PotionPanel;
        public LootPanel LootPanel;
        public RectTransform StartOfTurnPanel;
        /// <summary>
        /// A fixed pool reused at every start of turn; index i pairs with entry i of
        /// _originalStartOfTurnIconLocalPositions, and the time spent at a start of turn must not
        /// exceed its length.
        /// </summary>
        public Image[] StartOfTurnTimeIcons;
        public Image HourglassIconPrefab;

        public Sprite HourglassIconSprite;
        public Sprite DamageIconSprite;

        /// <summary>
        /// Filled once in Start, in the same order as StartOfTurnTimeIcons, so later turns can undo
        /// the moves and shrinking left by the previous one.
        /// </summary>
        List<Vector3> _originalStartOfTurnIconLocalPositions = new List<Vector3>();

        private void Start()
        {
            // Save local positions
            foreach (var icon in StartOfTurnTimeIcons)
            {
                _originalStartOfTurnIconLocalPositions.Add(icon.transform.localPosition);
            }
        }

        public override void DidPerformAction(GameAction action)
        {
            SpendTimeAction spendTimeAction = action as SpendTimeAction;

            // Reported before the reason is checked, so every spend of time reaches
            // ODDSocialHelper.
            ODDSocialHelper.CheckSpendTimeAction(spendTimeAction);

            IEnumerator coroutine = null;

            // Reasons not listed skip the flying icons and only animate the hourglass.
            switch (spendTimeAction.SpendTimeReason)
            {
                case SpendTimeReason.StartingTurn:
                    coroutine = AnimateStartOfTurn(spendTimeAction);
                    break;
                case SpendTimeReason.Effect:
                    coroutine = AnimateEffect(spendTimeAction);
                    break;
                case SpendTimeReason.SufferingConsequences:
                    coroutine = AnimateConsequences(spendTimeAction);
                    break;
                case SpendTimeReason.PerilPayment:
                    coroutine = AnimatePerilPayment(spendTimeAction);
                    break;
                default:
                    coroutine = HourglassView.AnimateSpendTime(spendTimeAction.AmountOfTimeBeingSpent);
                    break;
            }

            // DidPerformAction returns at once; the chosen sequence runs as a coroutine.
            StartCoroutine(AnimateThenFinishProcessing(coroutine, action));
        }

        IEnumerator AnimateStartOfTurn(SpendTimeAction action)
        {
            // Potion views stay disabled for the whole sequence and are restored from the returned
            // value at the end.
            var potions = PotionPanel.TemporarilyDisableAllPotionViews();


            // Setup the scale, position, and sprite of the start of turn icons
            for (int i = 0; i < StartOfTurnTimeIcons.Length; i++)
            {
                var icon = StartOfTurnTimeIcons[i];

                icon.transform.localScale = Vector3.one;
                icon.transform.localPosition = _originalStartOfTurnIconLocalPositions.ElementAt(i);
                icon.sprite = HourglassIconSprite;
            }

            // Position start of turn panel
            var pos = StartOfTurnPanel.anchoredPosition;
            // Parks the panel off screen to the left before showing it.
            pos.x = -1000;
            StartOfTurnPanel.anchoredPosition = pos;
            StartOfTurnPanel.gameObject.SetActive(true);

            // Move the start of turn panel across to the middle
            Vector2 middleLeft = new Vector2(-50, 0);
            Vector2 middleRight = new Vector2(50, 0);
            StartOfTurnPanel
                .DOAnchorPos(middleLeft, GameConstants.StartOfTurnPanelMoveDuration)
                .SetEase(Ease.Linear);
            EffectsHelper.PlayEffect("StartOfTurnArrive");

            // Waiting slightly less than the arrival move lets the slow drift below begin just
            // before that tween would end.
            yield return new WaitForSeconds(GameConstants.StartOfTurnPanelMoveDuration * 0.99f);

            // Move it back off
            float middleDuration = GameConstants.StartOfTurnPanelPauseDuration + action.AmountOfTimeBeingSpent * (GameConstants.TimeIconMoveInterval + GameConstants.HourglassDurationPerAdvance) + action.AmountOfStairsTokensBeingAdded * GameConstants.StartOfTurnIconSwitchDuration;
            StartOfTurnPanel
                .DOAnchorPos(middleRight, middleDuration * 1.01f)
                .SetEase(Ease.Linear);

            yield return new WaitForSeconds(GameConstants.StartOfTurnPanelPauseDuration);

            float moveDuration = GameConstants.TimeIconMoveDuration;

            // Icons are used in array order, so with 3 time and 1 stairs token, icon 0 becomes a
            // damage token for the stairs card and icons 1 and 2 go to the hourglass.
            for (int i = 0; i < action.AmountOfTimeBeingSpent; i++)
            {
                var icon = this.StartOfTurnTimeIcons[i];

                var targetPosition = HourglassView.transform.position;
                var targetScale = 0.01f;

                if (action.AmountOfStairsTokensBeingAdded > i)
                {
                    Debug.Log($"Start of turn time icon switching to damage token");

                    targetPosition = this.HourglassView.StairsCardView.transform.position;

                    // Shrinking and regrowing each take half the switch time, and the sprite swaps
                    // while the icon is nearly invisible.
                    var scaleDuration = GameConstants.StartOfTurnIconSwitchDuration / 2;

                    icon.transform.DOScale(0.01f, scaleDuration);
                    yield return new WaitForSeconds(scaleDuration);
                    icon.sprite = DamageIconSprite;
                    icon.transform.DOScale(1, scaleDuration);
                    yield return new WaitForSeconds(scaleDuration);
                }

                EffectsHelper.PlayEffect("MovePiece");
                icon.transform.DOMove(targetPosition, moveDuration);
                icon.transform.DOScale(targetScale, moveDuration);

                // Only the interval is awaited, so successive icons overlap in flight while their
                // move and scale tweens finish on their own.
                yield return new WaitForSeconds(GameConstants.TimeIconMoveInterval);
            }

            // Add to the hourglass
            yield return StartCoroutine(HourglassView.AnimateSpendTime(action.AmountOfTimeBeingSpent));

            // The exit starts after the hourglass finishes and slides from wherever the drift left
            // the panel to the right.
            StartOfTurnPanel
                .DOAnchorPos(new Vector2(1000, 0), GameConstants.StartOfTurnPanelMoveDuration)
                .SetEase(Ease.Linear);
            EffectsHelper.PlayEffect("StartOfTurnLeave");

            yield return new WaitForSeconds(GameConstants.StartOfTurnPanelMoveDuration);

            // Deactivated only after the exit wait, so the panel is off screen before it
            // disappears.
            StartOfTurnPanel.gameObject.SetActive(false);

            PotionPanel.RestorePotionViewsEnabled(potions);
        }

        IEnumerator AnimateEffect(SpendTimeAction action)
        {
            // A source that is not an EffectController, or one with no matching view, gets no
            // flying icons; the hourglass still animates below.
            if (action.Source is EffectController)
            {
                var effect = action.Source as EffectController;
                
                // Checks run in order and the first match wins, so an effect owned by a dungeon
                // floor or encounter card is handled there even if it is also a heroic feat.
                if (effect.OwnerController is DungeonFloorController)
                {
                    var floor = effect.OwnerController as DungeonFloorController;

                    GameObject view = null;

                    // Floor effects fly from the exploration panel's effect view when it is
                    // active, otherwise from the loot panel's heading; if neither is active
                    // nothing flies.
                    if (ExplorationPanel.isActiveAndEnabled)
                    {
                        view = ExplorationPanel.DungeonCardPanel.ChallengeView.FindFloorEffectView(floor).gameObject;
                    }
                    else if (LootPanel.isActiveAndEnabled)
                    {
                        view = LootPanel.DungeonCardView.TitleHeading.gameObject;
                    }

                    if (view != null)
                    {
                        BounceView(view);
                        yield return StartCoroutine(AnimateTimeIcons(action.AmountOfTimeBeingSpent, view.transform));
                    }
                }
                else if (effect.OwnerController is EncounterCardController)
                {
                    var view = EncounterPanel.CardView.ChallengeView.FoeEffectView;

                    if (view != null)
                    {
                        BounceView(view.gameObject);
                        yield return StartCoroutine(AnimateTimeIcons(action.AmountOfTimeBeingSpent, view.transform));
                    }
                }
                else if (effect is HeroicFeatController)
                {
                    var featView = HeroesPanel.FindHeroicFeatView(effect as HeroicFeatController);

                    if (featView != null)
                    {
                        yield return StartCoroutine(AnimateTimeIcons(action.AmountOfTimeBeingSpent, featView.transform));
                    }
                }
                else if (effect.OwnerController is SkillController)
                {
                    var view = HeroesPanel.FindSkillView(effect.OwnerSkillController);

                    if (view != null)
                    {
                        yield return StartCoroutine(AnimateTimeIcons(action.AmountOfTimeBeingSpent, view.transform));
                    }
                }
                else if (effect.OwnerController is PotionController)
                {
                    var view = PotionPanel.FindPotionView(effect.OwnerPotionController);

                    if (view != null)
                    {
                        yield return StartCoroutine(AnimateTimeIcons(action.AmountOfTimeBeingSpent, view.transform));
                    }
                }
                else
                {
                    // Debug.Break pauses play in the editor so the unhandled owner can be
                    // inspected.
                    Debug.LogWarning($"Unhandled SpendTimeAction effect from: {effect.OwnerController}");
                    Debug.Break();
                }
            }
            

            // Add to the hourglass
            yield return StartCoroutine(HourglassView.AnimateSpendTime(action.AmountOfTimeBeingSpent));
        }

        IEnumerator AnimateConsequences(SpendTimeAction action)
        {
            yield return StartCoroutine(AnimateTimeIcons(action.AmountOfTimeBeingSpent, ConsequencesPanel.transform));

            // Add to the hourglass
            yield return StartCoroutine(HourglassView.AnimateSpendTime(action.AmountOfTimeBeingSpent));
        }

        IEnumerator AnimatePerilPayment(SpendTimeAction action)
        {
            // The option view is looked up from the game's current peril option; when none is
            // found only the hourglass animates.
            var view = EncounterPanel.CardView.ChallengeView.FindPerilOptionView(action.GameController.CurrentPerilOptionController);

            if (view != null)
            {
                yield return StartCoroutine(AnimateTimeIcons(action.AmountOfTimeBeingSpent, view.transform));
            }

            // Add to the hourglass
            yield return StartCoroutine(HourglassView.AnimateSpendTime(action.AmountOfTimeBeingSpent));
        }

        /// <summary>
        /// Public so other views can reuse it; destination defaults to the hourglass, and each icon
        /// is created under parent so it starts at the source view.
        /// </summary>
        public IEnumerator AnimateTimeIcons(int number, Transform parent, Transform destination = null)
        {
            if (destination == null)
            {
                destination = HourglassView.transform;
            }

            for (int i = 0; i < number; i++)
            {
                var icon = Instantiate(HourglassIconPrefab, parent);
                icon.transform.DOMove(destination.position, GameConstants.TimeIconMoveDuration);
                // The icon moves for the full duration but starts shrinking only halfway, then
                // destroys itself when the shrink completes.
                icon.transform.DOScale(0.01f, GameConstants.TimeIconMoveDuration / 2).SetDelay(GameConstants.TimeIconMoveDuration / 2).OnComplete(() => Destroy(icon.gameObject));

                EffectsHelper.PlayEffect("MovePiece");
                yield return new WaitForSeconds(GameConstants.TimeIconMoveInterval);
            }

            // For example, with 2 icons, an interval of 0.2 and a move of 0.6, the method waits
            // 0.2 + 0.2 + 0.2 = 0.6 seconds while the second icon, launched at 0.2, lands at 0.8;
            // zero icons gives just this final wait.
            yield return new WaitForSeconds(GameConstants.TimeIconMoveDuration / 3);
        }
    }
}
