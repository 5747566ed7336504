/*
 * Browses cards by type through a row of PopulateGridButtons. The navigation bar's top-right
 * toggle changes one of two settings. For heroes it cycles the selected deck types, and for other
 * card types it switches between one and two players. After each toggle the settings are pushed
 * into every button, and the button for the selected type is clicked again to refresh the grid.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Handelabra.OneDeckDungeon.View
{
    public class CardBrowserViewController : ViewController
    {
        public CardGrid CardGrid;
        public PopulateGridButton[] PopulateButtons;

        private CardType _selectedCardType;
        private int _numPlayers = 1;
        private System.Collections.Generic.HashSet<DeckType> _selectedDeckTypes = new System.Collections.Generic.HashSet<DeckType>();

		private void Start()
		{
            // Starts with the base deck selected, so ToggleClicked's call to First always finds an
            // element.
            _selectedDeckTypes.Add(DeckType.BaseGame);
            PopulateButtons[0].Clicked();
            // Clicks the first button and records its card type as the selected one.
            PopulateClicked(PopulateButtons[0]);
        }

		public void ToggleClicked()
        {
            // Heroes cycle through three states: {BaseGame} goes to {ForestOfShadows}, which goes
            // to {ForestOfShadows, BaseGame}, which goes back to {BaseGame}.
            if (_selectedCardType == CardType.Hero)
            {
                // for hearos, don't toggle the number to display
                if (_selectedDeckTypes.Count() > 1)
                {
                    _selectedDeckTypes.Clear();
                    _selectedDeckTypes.Add(DeckType.BaseGame);
                }
                else if (_selectedDeckTypes.First() == DeckType.BaseGame)
                {
                    _selectedDeckTypes.Clear();
                    _selectedDeckTypes.Add(DeckType.ForestOfShadows);
                }
                else
                {
                    _selectedDeckTypes.Add(DeckType.BaseGame);
                }
            }
            else
            {
                // otherwise, toggle number of players
                _numPlayers = _numPlayers == 1 ? 2 : 1;
            }

            // update the buttons
            foreach (PopulateGridButton button in PopulateButtons)
            {
                button.NumPlayers = _numPlayers;
                // ToArray gives each button its own copy of the selection rather than the live
                // set.
                button.DeckTypes = _selectedDeckTypes.ToArray();
                if (button.CardType == _selectedCardType)
                {
                    // Only the button for the selected type is clicked again, so only the visible
                    // grid is rebuilt.
                    button.Clicked();
                }
            }

            UpdateTopRightButton();
        }

        public void PopulateClicked(PopulateGridButton button)
        {
            _selectedCardType = button.CardType;
            
            UpdateTopRightButton();
        }

        /// <summary>
        /// Sets the top-right button from the selected type. Dungeons get a non-interactable button
        /// with no label. Heroes get a deck label and are interactable only when the Forest of
        /// Shadows deck is playable. Every other type shows the player count.
        /// </summary>
        public void UpdateTopRightButton()
        {
            string labelText = null;
            bool interactable = false;

            switch (_selectedCardType)
            {
                case CardType.Dungeon:
                    // can't toggle decks anymore
                    interactable = false;
                    break;
                case CardType.Hero:
                    interactable = DLCHelper.IsDeckPlayable(DeckType.ForestOfShadows);
                    if (_selectedDeckTypes.Count > 1)
                    {
                        labelText = "Hybrid Deck";
                    }
                    else if (_selectedDeckTypes.Contains(DeckType.BaseGame))
                    {
                        labelText = "Standard Deck";
                    }
                    else
                    {
                        labelText = "Forest Deck";
                    }
                    break;
                default:
                    interactable = true;
                    labelText = _numPlayers == 1 ? "1 Hero" : "2 Heroes";
                    break;
            }

            NavigationBar.SetRightButtonVisible(interactable, labelText);
        }
    }
}
