/*
 * Shows the dungeon clock as an hourglass: the deck count fills the top sand mask and the discard
 * count the bottom one, both sized from the game controller by UpdateMasks. AnimateSpendTime
 * tweens sand from top to bottom, tilts the glass, then ticks the labels down one advance at a
 * time through DecrementDeck. Between full updates the label texts act as the running deck and
 * discard counts. Once the deck count reaches zero the stairs card replaces the labels and further
 * advances add damage tokens to it.
 */
using System.Collections;
using System.Collections.Generic;

using TMPro;
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class HourglassView : MonoBehaviour
    {
        public float TotalVerticalSteps = 150f;
        public float BottomEmptyMark = -69f;
        public float TopEmptyMark = -74f;
        public float ChangePerAdvance = 1f;

        /// <summary>
        /// Sign of the next tilt; it flips after each animation so the glass rocks left and right
        /// on alternate spends.
        /// </summary>
        private float angleFactor = -1;

        public RectTransform TopMask;
        public RectTransform BottomMask;

        public StairsCardView StairsCardView;
        public Button DescendButton;

        public TextMeshProUGUI DeckCountLabel;
        public TextMeshProUGUI DiscardCountLabel;

        private Vector3 _originalStairsLocalPosition;

        private void Start()
        {
            // Captured once so ResetStairs can move the stairs card back after it has been moved.
            _originalStairsLocalPosition = StairsCardView.transform.localPosition;
        }

        public void Configure(GameController gc)
        {
            StairsCardView.Configure(gc.StairsCardController, true);
            ShowStairs(gc.IsStairsCardVisible, gc.StairsCardController.NumberOfTokens);
            this.UpdateMasks(gc);
            this.UpdateLabels(gc);
        }

        public void UpdateLabels(GameController gc)
        {
            int deckCount = gc.Deck.NumberOfCards - 1; // reserve 1 for the bottom card
            int discardCount = gc.Discard.NumberOfCards;
            this.UpdateLabels(deckCount, discardCount);
        }

        public void ResetStairs()
        {
            StairsCardView.transform.localPosition = _originalStairsLocalPosition;
            StairsCardView.transform.localScale = Vector3.one;
            StairsCardView.transform.rotation = Quaternion.identity;
            StairsCardView.Canvas.overrideSorting = false;
            StairsCardView.CanvasGroup.alpha = 1;
        }

        private void UpdateLabels(int deckCount, int discardCount)
        {
            Debug.LogFormat("Hourglass UpdateLabels: {0} {1}", deckCount, discardCount);
            DeckCountLabel.text = deckCount.ToString();
            DiscardCountLabel.text = discardCount.ToString();
        }

        public void UpdateMasks(GameController gc)
        {
            int deckCount = gc.Deck.NumberOfCards - 1; // reserve 1 for the bottom card
            int discardCount = gc.Discard.NumberOfCards;
            this.UpdateMasks(deckCount, discardCount);
        }

        private void UpdateMasks(int deckCount, int discardCount)
        {
            int total = deckCount + discardCount;
            // Each card gets an equal share of half of TotalVerticalSteps. With the default
            // fields, 20 deck and 10 discard cards give 150 / 30 / 2 = 2.5, a top height of -74 +
            // 20 × 2.5 = -24 and a bottom height of -69 + 10 × 2.5 = -44; an empty pile sits at
            // its empty mark.
            ChangePerAdvance = TotalVerticalSteps / total / 2f;
            Vector2 deckMaskSize = TopMask.sizeDelta;
            deckMaskSize.y = TopEmptyMark + deckCount * ChangePerAdvance;
            TopMask.sizeDelta = deckMaskSize;

            Vector2 discardMaskSize = BottomMask.sizeDelta;
            discardMaskSize.y = BottomEmptyMark + discardCount * ChangePerAdvance;
            BottomMask.sizeDelta = discardMaskSize;
        }

        public IEnumerator AnimateSpendTime(int number = 1)
        {
            // don't animate if the stairs card view is showing
            if (!StairsCardView.gameObject.activeSelf)
            {
                float duration = GameConstants.HourglassDurationPerAdvance * number;
                float change = ChangePerAdvance * number;

                // The same amount leaves the top mask and enters the bottom one, so the total sand
                // height stays constant.
                Vector2 deckMaskSize = TopMask.sizeDelta;
                deckMaskSize.y -= change;
                TopMask.DOSizeDelta(deckMaskSize, duration);

                Vector2 discardMaskSize = BottomMask.sizeDelta;
                discardMaskSize.y += change;
                BottomMask.DOSizeDelta(discardMaskSize, duration);

                float angle = change * angleFactor;
                angleFactor *= -1;
                // Two yoyo loops tilt to the angle and back, ending upright.
                transform.DORotate(new Vector3(0, 0, angle), GameConstants.HourglassRotateDuration).SetLoops(2, LoopType.Yoyo);

                string sound = "SandSmall";
                // One or two advances play the small sand sound, three or four the medium, five or
                // more the large.
                if (number > 4)
                {
                    sound = "SandLarge";
                }
                else if (number > 2)
                {
                    sound = "SandMedium";
                }
                AudioObject ao = EffectsHelper.PlayEffect(sound);
                if (ao != null)
                {
                    ao.FadeOut(0.5f, duration);
                }
            }

            // Runs even when the stairs are showing and the tweens were skipped, so every advance
            // still reaches DecrementDeck, one per HourglassDurationPerAdvance.
            for (int i = 0; i < number; i++)
            {
                yield return new WaitForSeconds(GameConstants.HourglassDurationPerAdvance);
                DecrementDeck();
            }
        }

        public void DecrementDeck(bool incrementDiscard = true)
        {
            if (StairsCardView.gameObject.activeSelf)
            {
                StairsCardView.AddDamageTokens(1);
            }
            else
            {
                // The label text is the current count. A label of 1 becomes 0 and shows the stairs
                // with no tokens; a label of 0 becomes -1 and shows them with one token for the
                // advance past the end.
                int deckCount = int.Parse(DeckCountLabel.text) - 1;
                if (deckCount <= 0)
                {
                    Debug.Log("DecrementDeck showing stairs");
                    ShowStairs(true, -deckCount);
                }

                deckCount = Mathf.Max(deckCount, 0);
                DeckCountLabel.text = deckCount.ToString();

                if (incrementDiscard)
                {
                    IncrementDiscard();
                }
            }
        }

        public void IncrementDiscard()
        {
            // Works from the label text, like DecrementDeck.
            DiscardCountLabel.text = (int.Parse(DiscardCountLabel.text) + 1).ToString();
        }

        private void ShowStairs(bool show, int numberOfTokens)
        {
            StairsCardView.gameObject.SetActive(show);
            // Existing tokens are cleared first so numberOfTokens sets the count rather than
            // adding to it.
            StairsCardView.DamageTokenParent.DestroyAllChildren();
            StairsCardView.AddDamageTokens(numberOfTokens);

            // The counts and the stairs card are never shown together.
            DeckCountLabel.gameObject.SetActive(!show);
            DiscardCountLabel.gameObject.SetActive(!show);
        }

        public void ConfigureWithDescendActivation(DescendActivation activation, UnityAction completionHandler)
        {
            // Clearing listeners first keeps a single descend handler across repeated activations.
            DescendButton.onClick.RemoveAllListeners();
            DescendButton.onClick.AddListener(completionHandler);
            DescendButton.gameObject.SetActive(true);
            UpdateActivationEnabled(activation);
        }

        public void Deactivate(DescendActivation activation)
        {
            DescendButton.onClick.RemoveAllListeners();
            DescendButton.gameObject.SetActive(false);
        }

        public void UpdateActivationEnabled(DescendActivation activation)
        {
            DescendButton.interactable = activation.IsEnabled;
        }
    }
}
