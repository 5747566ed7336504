/*
 * Shows how many dice of each type the supply holds and, during a die type choice, offers a button
 * for each offered type, handing the chosen type to a completion handler once. Labels and buttons
 * are matched to die types by array index cast to DieType, so their inspector order must follow
 * that enum. ConfigureWithSelectDieTypeActivation stores the handler; a click or Deactivate clears
 * it.
 */
using System;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// The general supply: how many dice of each type are left in it, and, when a die type is to be chosen,
    /// a button for each type on offer.
    /// </summary>
    public class DiceSupplyPanel : MonoBehaviour
    {
        public Canvas Canvas;
        // Indexed by DieType (Strength, Agility, Magic, Heroic, Poison).
        public TextMeshProUGUI[] CountLabels;
        public Button[] DieTypeButtons;

        [NonSerialized]
        private Action<DieType> _selectDieTypeCompletionHandler;

        void Start()
        {
            for (int i = 0; i < this.DieTypeButtons.Length; i++)
            {
                // The cast is copied into a local on each pass, so each listener keeps its own die
                // type instead of sharing the loop counter.
                var dieType = (DieType)i;
                this.DieTypeButtons[i].onClick.AddListener(() => DieTypeClicked(dieType));
            }
        }

        public void Configure(LocationController supply)
        {
            for (int i = 0; i < this.CountLabels.Length; i++)
            {
                var dieType = (DieType)i;
                // Counts are taken from the supply on each call; a type with no dice shows 0.
                this.CountLabels[i].text = supply.Dice.Count(d => d.DieType == dieType).ToString();
            }
        }

        public void ConfigureWithSelectDieTypeActivation(SelectDieTypeActivation activation, Action<DieType> completionHandler)
        {
            this._selectDieTypeCompletionHandler = completionHandler;
            Configure(activation.GameController.GeneralSupply);
            for (int i = 0; i < this.DieTypeButtons.Length; i++)
            {
                var offered = activation.DieTypeChoices.Contains((DieType)i);
                this.DieTypeButtons[i].gameObject.SetActive(offered);
                // An offered button stays visible while the activation is disabled, but cannot be
                // pressed.
                this.DieTypeButtons[i].interactable = offered && activation.IsEnabled;
            }
        }

        public void Deactivate(SelectDieTypeActivation activation)
        {
            this._selectDieTypeCompletionHandler = null;
            foreach (var button in this.DieTypeButtons)
            {
                button.gameObject.SetActive(false);
            }
        }

        public void DieTypeClicked(DieType dieType)
        {
            Debug.Log("Die type chosen from the supply: " + dieType, this);
            if (this._selectDieTypeCompletionHandler != null)
            {
                var handler = this._selectDieTypeCompletionHandler;
                // Clearing the handler before calling it makes a second click, or a click after
                // Deactivate, do nothing.
                this._selectDieTypeCompletionHandler = null;
                handler(dieType);
            }
        }
    }
}
