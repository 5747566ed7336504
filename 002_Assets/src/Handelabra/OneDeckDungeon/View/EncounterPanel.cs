/*
 * Configures the encounter card view, the dungeon card view and the consequences preview for one
 * room, and runs the enter-or-flee choice. ConfigureWithActivation stores a completion handler and
 * shows the buttons. Either click hands true (enter) or false (flee) to that handler once, and
 * Deactivate drops it. AnimateEnterRoomAction reconfigures the panel for the room and hero count.
 * It hides the choice, fades the panel in if it is see-through, and waits for the size change.
 */
using System;
using System.Collections;
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// The room being fought in: the encounter card with its challenge boxes, the dungeon's floor effects for it,
    /// the consequences so far, and the choice to enter the room or flee.
    /// </summary>
    public class EncounterPanel : FightPanel
    {
        public EncounterCardView CardView;
        public DungeonCardView DungeonCardView;
        public ConsequencesPanel ConsequencesPanel;
        public GameObject EnterOrFleePanel;
        public Button EnterButton;
        public Button FleeButton;
        public CanvasGroup CanvasGroup;

        [NonSerialized]
        private Action<bool> _enterOrFleeCompletionHandler;

        void Start()
        {
            this.EnterButton.onClick.AddListener(EnterClicked);
            this.FleeButton.onClick.AddListener(FleeClicked);
        }

        public void ConfigureWithCard(EncounterCardController card, DungeonCardController dungeon)
        {
            // The consequences preview is read when this is called, so it shows them as they stand
            // at that moment.
            this.CardView.Configure(card, true);
            this.DungeonCardView.Configure(dungeon, true, card.EncounterType);
            this.ConsequencesPanel.Configure(card.GameController);
        }

        public ChallengeBoxView FindChallengeBoxView(ChallengeBoxController box)
        {
            // A challenge box may belong to the encounter card or to the dungeon card's floor
            // effects; the encounter card is searched first, and null comes back if neither has
            // it.
            var view = this.CardView.ChallengeView.FindChallengeBoxView(box);
            if (view == null)
            {
                view = this.DungeonCardView.ChallengeView.FindChallengeBoxView(box);
            }
            return view;
        }

        public void ConfigureWithActivation(EnterRoomOrFleeActivation activation, Action<bool> completionHandler)
        {
            this._enterOrFleeCompletionHandler = completionHandler;
            ConfigureWithCard(activation.RoomToEnter, activation.GameController.DungeonCardController);
            this.EnterOrFleePanel.SetActive(true);
            UpdateActivationEnabled(activation);
        }

        public void UpdateActivationEnabled(EnterRoomOrFleeActivation activation)
        {
            // Both buttons follow the activation's enabled flag together; the choice stays on
            // screen while disabled.
            this.EnterButton.interactable = activation.IsEnabled;
            this.FleeButton.interactable = activation.IsEnabled;
        }

        public void Deactivate(EnterRoomOrFleeActivation activation)
        {
            this._enterOrFleeCompletionHandler = null;
            this.EnterOrFleePanel.SetActive(false);
        }

        public void EnterClicked()
        {
            Choose(true);
        }

        public void FleeClicked()
        {
            Choose(false);
        }

        private void Choose(bool enter)
        {
            Debug.Log("Enter room or flee: " + (enter ? "enter" : "flee"), this);
            if (this._enterOrFleeCompletionHandler != null)
            {
                var handler = this._enterOrFleeCompletionHandler;
                // Cleared before the call so a second click cannot report a second choice.
                this._enterOrFleeCompletionHandler = null;
                handler(enter);
            }
        }

        public IEnumerator AnimateEnterRoomAction(EnterRoomAction action)
        {
            ConfigureWithCard(action.RoomBeingEntered, action.GameController.DungeonCardController);
            ConfigureForHeroes(action.GameController.NumberOfHeroes, true);
            this.EnterOrFleePanel.SetActive(false);
            // Only a panel that is not fully opaque is faded; the tween runs alongside the wait
            // below and is not itself waited for.
            if (this.CanvasGroup != null && this.CanvasGroup.alpha < 1f)
            {
                this.CanvasGroup.DOFade(1f, GameConstants.FadeDuration);
            }
            // The coroutine ends after PanelSizeChangeDuration, whatever FadeDuration is.
            yield return new WaitForSeconds(GameConstants.PanelSizeChangeDuration);
        }
    }
}
