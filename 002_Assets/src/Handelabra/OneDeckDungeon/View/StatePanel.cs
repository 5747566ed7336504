/*
 * Shows the current game state's name in a label and opens help for it. A display request only
 * stores the state type. The label then updates either at once or after 0.3 seconds, and each
 * request cancels any pending delayed update, so a burst of requests shows only the last one. A
 * null type shows "Start of Game". A type missing from the name table shows "Unknown" text, logs a
 * warning and pauses the editor.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Model;
using UnityEngine;
using TMPro;

namespace Handelabra.OneDeckDungeon.View
{
    public class StatePanel : MonoBehaviour
    {
        public void DisplayState(State state, bool immediate = false)
        {
            // A null state is stored as a null type, which the label shows as the start of the
            // game.
            if (state == null)
            {
                this.DisplayStateType(null, false);
                return;
            }
            this.DisplayStateType(new StateType?(state.StateType), false);
        }

        public void DisplayStateType(StateType? state, bool immediate = false)
        {
            this._stateTypeToDisplay = state;
            if (immediate)
            {
                // Cancelling first stops an older delayed call from later overwriting this
                // immediate text.
                base.CancelInvoke("UpdateDisplay");
                this.UpdateDisplay();
                return;
            }
            base.CancelInvoke("UpdateDisplay");
            base.Invoke("UpdateDisplay", 0.3f);
        }

        private void UpdateDisplay()
        {
            string text = null;
            if (this._stateTypeToDisplay != null)
            {
                if (GameConstants.StateTypeNames.ContainsKey(this._stateTypeToDisplay.Value))
                {
                    text = GameConstants.StateTypeNames[this._stateTypeToDisplay.Value];
                }
                else
                {
                    text = "Unknown: " + this._stateTypeToDisplay;
                    Debug.LogWarning("Unknown state type to display: " + this._stateTypeToDisplay);
                    Debug.Break();
                }
            }
            else
            {
                text = "Start of Game";
            }
            this.StateLabel.text = text;
        }

        public void ShowHelp()
        {
            // Help does nothing while no state type has been set.
            if (this._stateTypeToDisplay != null)
            {
                HelpViewController.ShowForGameState(this._stateTypeToDisplay.Value);
            }
        }

        public TextMeshProUGUI StateLabel;

        /// <summary>
        /// Last requested type; null means start of game or nothing requested yet.
        /// </summary>
        private StateType? _stateTypeToDisplay;
    }
}
