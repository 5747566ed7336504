/*
 * Shows one door of the exploration panel and reports clicks to that panel. ConfigureEmpty clears
 * the card and hides the images. ConfigureWithCard shows the closed door sprite while the card's
 * door is shut. Once it is open, it shows the encounter art, looked up in the atlas by the card's
 * identifier, and the title. A click reaches ExplorationPanel.DoorClicked only while a card is
 * set.
 */
using System;
using Handelabra.OneDeckDungeon.Engine.Controller;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// One door of the exploration panel: closed, opened (showing its encounter) or empty.
    /// </summary>
    public class DoorView : MonoBehaviour
    {
        public Image DoorImage;
        public Sprite ClosedDoorSprite;
        public Image EncounterImage;
        public SpriteAtlas EncounterImageAtlas;
        public TextMeshProUGUI TitleLabel;
        public Button Button;
        public Canvas Canvas;
        public ExplorationPanel ExplorationPanel;

        [NonSerialized]
        private EncounterCardController _card;

        /// <summary>
        /// Null after ConfigureEmpty or before any configuration.
        /// </summary>
        public EncounterCardController Card { get { return _card; } }

        void Start()
        {
            if (this.Button != null)
            {
                this.Button.onClick.AddListener(Clicked);
            }
        }

        public void ConfigureEmpty()
        {
            this._card = null;
            this.DoorImage.gameObject.SetActive(false);
            if (this.EncounterImage != null)
            {
                this.EncounterImage.gameObject.SetActive(false);
            }
            if (this.TitleLabel != null)
            {
                this.TitleLabel.text = string.Empty;
            }
            // Only ConfigureEmpty sets interactable; ConfigureWithCard leaves the button as it
            // finds it.
            this.Button.interactable = false;
        }

        public void ConfigureWithCard(EncounterCardController card)
        {
            this._card = card;
            bool open = card.IsDoorOpen;
            // With both images present, exactly one shows: the closed door or the encounter behind
            // it.
            this.DoorImage.gameObject.SetActive(!open);
            if (!open)
            {
                this.DoorImage.sprite = this.ClosedDoorSprite;
            }
            if (this.EncounterImage != null)
            {
                this.EncounterImage.gameObject.SetActive(open);
                if (open && this.EncounterImageAtlas != null)
                {
                    this.EncounterImage.sprite = this.EncounterImageAtlas.GetSprite(card.Identifier);
                }
            }
            if (this.TitleLabel != null)
            {
                // A closed door shows no title, so the encounter stays unnamed until it opens.
                this.TitleLabel.text = open ? card.Title : string.Empty;
            }
        }

        public void Clicked()
        {
            Debug.Log("Door clicked: " + this._card, this);
            if (this.ExplorationPanel != null && this._card != null)
            {
                this.ExplorationPanel.DoorClicked(this);
            }
        }
    }
}
