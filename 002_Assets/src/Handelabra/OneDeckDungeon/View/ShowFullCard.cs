/*
 * Opens the FullCardPanel for a card when the card is clicked. A right click always opens it. A
 * left click opens it only with AllowLeftClick, and on mobile two taps within 0.35 seconds open
 * it. Show prefers a Card set from code and falls back to the CardView's card and shown side.
 * Context cards and an optional checklist are passed along to the panel.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View {
    // card has to be entered independendly
    // since hero could be null
    public class ShowFullCard : MonoBehaviour, IPointerClickHandler {
        public CardView CardView = null;
        public FullCardPanel FullCardPanel;
        public bool? OverrideShowFrontSide = null;
        public bool AllowLeftClick = false;
        public bool AllowDoubleClickOnMobile = true;

        /// <summary>
        /// Time of a first mobile tap still waiting for its second tap; null when none is pending.
        /// </summary>
        private float? _lastClickTime = null;

        /// <summary>
        /// NonSerialized keeps these out of Unity serialization, so they hold only what code
        /// assigns at runtime.
        /// </summary>
        [System.NonSerialized] private CardController _card;
        [System.NonSerialized] private IEnumerable<CardController> _contextCards;

        [System.NonSerialized] public ChecklistController Checklist;

        #region Properties

        public CardController Card {
            get {
                return _card;
            }
            set {
                _card = value;
            }
        }

        public IEnumerable<CardController> ContextCards {
            get {
                return _contextCards;
            }
            set {
                _contextCards = value;
            }
        }

        #endregion Properties

        #region Click Events

        public void OnPointerClick(PointerEventData eventData) {
            Debug.Log("ShowFullCard OnPointerClick", this);
            if (eventData.button == PointerEventData.InputButton.Right) {
                this.Show();
            } else if (AllowLeftClick && eventData.button == PointerEventData.InputButton.Left) {
                this.Show();
            } else if (Application.isMobilePlatform && AllowDoubleClickOnMobile) {
                // When tapping a second time, it means double tapping on a card
                // will open the Full Card panel on mobile!
                if (_lastClickTime.HasValue && Time.time - _lastClickTime < 0.35f) {
                    // Cleared so a third tap starts a new pair instead of opening again. Taps at
                    // 10.0 and 10.2 open the panel; taps at 10.0 and 10.5 only record 10.5.
                    _lastClickTime = null;
                    this.Show();
                } else {
                    _lastClickTime = Time.time;
                }
            }
        }

        #endregion Click Events

        public void Show() {
            // A directly set card shows its front unless overridden. Only the fallback takes the
            // side from CardView.ShowingFront.
            var card = _card;
            var showFront = true;
            if (card == null && this.CardView != null) {
                card = this.CardView.Card;
                showFront = this.CardView.ShowingFront;
            }

            if (card != null && this.FullCardPanel != null) {
                EffectsHelper.PlayEffect("ShowFullCard");
                Debug.LogFormat("Show Full Card: {0}", card.Identifier);
                this.FullCardPanel.gameObject.SetActive(true);
                // The override applies whichever source supplied the card.
                if (OverrideShowFrontSide.HasValue) {
                    showFront = OverrideShowFrontSide.Value;
                }
                this.FullCardPanel.ShowCard(card, showFront, _contextCards);
                // The checklist is shown only for hero cards.
                if (Checklist != null && card.IsHero) {
                    this.FullCardPanel.ShowChecklist(Checklist);
                }
            }
        }
    }
}
