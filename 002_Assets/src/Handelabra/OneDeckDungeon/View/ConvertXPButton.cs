/*
 * Clicking sends the configured encounter card to the configured handler, and the label shows that
 * card's experience points as "+N". Configure must supply both before a click has any effect.
 */
using System;
using Handelabra.OneDeckDungeon.Engine.Controller;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// The button on a skill or an item that turns its card into experience points.
    /// </summary>
    public class ConvertXPButton : MonoBehaviour
    {
        public Button Button;
        public TextMeshProUGUI AmountLabel;

        [NonSerialized]
        private EncounterCardController _card;
        [NonSerialized]
        private UnityAction<CardController> _completionHandler;

        void Start()
        {
            this.Button.onClick.AddListener(Clicked);
        }

        public void Configure(EncounterCardController card, UnityAction<CardController> completionHandler)
        {
            this._card = card;
            this._completionHandler = completionHandler;
            // A missing label or a null card leaves the label text as it was.
            if (this.AmountLabel != null && card != null)
            {
                this.AmountLabel.text = "+" + card.ExperiencePoints;
            }
        }

        public void Clicked()
        {
            Debug.Log("Convert to experience: " + this._card, this);
            // Until Configure has given a non-null card and handler, a click is only logged.
            if (this._completionHandler != null && this._card != null)
            {
                this._completionHandler(this._card);
            }
        }
    }
}
