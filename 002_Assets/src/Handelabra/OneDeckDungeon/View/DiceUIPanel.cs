/*
 * Creates one highlight button and one selection toggle per engine die on demand from prefabs,
 * caches them in dictionaries keyed by the die, and hides them for reuse rather than destroying
 * them. Each frame LateUpdate moves every active one to where its die appears on screen.
 * HighlightDie and ShowDieToggle replace the listeners on each call. The confirm button hands a
 * stored handler to the caller once. GameViewController supplies the die view and its dice box.
 */
using System;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// The UI laid over the dice boxes: a highlight (clickable when asked) and a selection toggle over each die,
    /// kept over the die as it moves, and the button that confirms a selection of dice.
    /// </summary>
    public class DiceUIPanel : MonoBehaviour
    {
        public GameViewController GameViewController;
        public Camera UICamera;
        public Button DieHighlightPrefab;
        public Toggle DieTogglePrefab;
        public Button ConfirmButton;
        public TextMeshProUGUI ConfirmLabel;

        [NonSerialized]
        private Dictionary<Die, Button> _highlights = new Dictionary<Die, Button>();
        [NonSerialized]
        private Dictionary<Die, Toggle> _toggles = new Dictionary<Die, Toggle>();
        [NonSerialized]
        private Action _confirmHandler;

        void Start()
        {
            this.ConfirmButton.onClick.AddListener(ConfirmClicked);
        }

        /// <summary>
        /// Runs in LateUpdate so the UI follows the dice after they have moved this frame; hidden
        /// elements are skipped.
        /// </summary>
        void LateUpdate()
        {
            foreach (var pair in this._highlights)
            {
                if (pair.Value.gameObject.activeSelf)
                {
                    PlaceOverDie(pair.Value.transform, pair.Key);
                }
            }
            foreach (var pair in this._toggles)
            {
                if (pair.Value.gameObject.activeSelf)
                {
                    PlaceOverDie(pair.Value.transform, pair.Key);
                }
            }
        }

        private void PlaceOverDie(Transform element, Die die)
        {
            var dieView = this.GameViewController.FindDie(die);
            var diceBox = this.GameViewController.FindDiceBox(die);
            if (dieView != null && diceBox != null)
            {
                // The die is projected to the screen with its dice box camera, then back into the
                // world with the UI camera; the element keeps its own z, so only its place on the
                // canvas changes. If the die or its box is not found, the element stays put.
                var screen = diceBox.Camera.WorldToScreenPoint(dieView.transform.position);
                var world = this.UICamera.ScreenToWorldPoint(screen);
                world.z = element.position.z;
                element.position = world;
            }
        }

        /// <summary>
        /// Shows or hides the highlight over a die; with a click handler, clicking the highlight hands the die to it.
        /// </summary>
        public void HighlightDie(Die die, bool highlighted, Action<Die> clickHandler = null)
        {
            Button highlight;
            if (!this._highlights.TryGetValue(die, out highlight))
            {
                if (!highlighted)
                {
                    // Hiding a die that never had a highlight creates nothing.
                    return;
                }
                highlight = Instantiate(this.DieHighlightPrefab, this.transform);
                this._highlights[die] = highlight;
            }

            // Listeners are cleared on every call, so a highlight never keeps the handler of an
            // earlier request.
            highlight.onClick.RemoveAllListeners();
            if (highlighted && clickHandler != null)
            {
                highlight.onClick.AddListener(() => clickHandler(die));
            }
            // Without a click handler the highlight only marks the die and cannot be pressed.
            highlight.interactable = clickHandler != null;
            highlight.gameObject.SetActive(highlighted);
            if (highlighted)
            {
                PlaceOverDie(highlight.transform, die);
            }
        }

        public void RemoveAllHighlights(IEnumerable<Die> dice)
        {
            foreach (var die in dice)
            {
                HighlightDie(die, false);
            }
        }

        public Toggle GetDieToggle(Die die)
        {
            Toggle toggle;
            if (!this._toggles.TryGetValue(die, out toggle))
            {
                toggle = Instantiate(this.DieTogglePrefab, this.transform);
                // A new toggle starts hidden; ShowDieToggle decides whether it appears.
                toggle.gameObject.SetActive(false);
                this._toggles[die] = toggle;
            }
            return toggle;
        }

        public void ShowDieToggle(Die die, bool visible, bool isOn, UnityAction<bool> listener)
        {
            var toggle = GetDieToggle(die);
            // Listeners are removed before isOn is set, so setting the value calls neither the old
            // listener nor the new one.
            toggle.onValueChanged.RemoveAllListeners();
            toggle.isOn = isOn;
            if (listener != null)
            {
                toggle.onValueChanged.AddListener(listener);
            }
            toggle.gameObject.SetActive(visible);
            if (visible)
            {
                PlaceOverDie(toggle.transform, die);
            }
        }

        public void ShowConfirmButton(IEnumerable<Die> dice, Action confirmHandler)
        {
            this._confirmHandler = confirmHandler;
            this.ConfirmButton.gameObject.SetActive(true);
        }

        public void HideConfirmButton()
        {
            this._confirmHandler = null;
            this.ConfirmButton.gameObject.SetActive(false);
        }

        public void ConfirmClicked()
        {
            Debug.Log("Dice selection confirmed", this);
            if (this._confirmHandler != null)
            {
                var handler = this._confirmHandler;
                // Cleared before the call, so the confirmation is reported at most once per
                // ShowConfirmButton.
                this._confirmHandler = null;
                handler();
            }
        }
    }
}
