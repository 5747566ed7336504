/*
 * Handles the in-game menu buttons: quitting logs a Quit analytics event and returns to the root
 * menu, and help opens the help page for the game's current state type.
 */
using UnityEngine;
using UnityEngine.UI;

using Handelabra;
using JsonFx.Json;
using UnityEngine.SceneManagement;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class MenuPanel : MonoBehaviour
    {
        public GameViewController GameViewController;

        public void QuitClicked()
        {
            AnalyticsHelper.LogEvent("Quit", true, true);
            MenuController.PopToRootViewController();
        }

        public void HelpClicked()
        {
            HelpViewController.ShowForGameState(GameViewController.GameController.Game.CurrentState.StateType);
        }
    }
}
