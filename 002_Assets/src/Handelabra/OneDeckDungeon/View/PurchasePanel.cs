/*
 * Drives the store panel for one card's expansion: it shows the product's title, description and
 * price, lets the player buy or restore, and reports results to the callbacks given to Configure.
 * Configure picks one of three states from DLCManager: initialized (with or without a matching
 * product), initialization failed, or still loading. While loading, Update polls DLCManager and
 * calls Configure again once a result exists. Purchases and restores go through DLCManager, whose
 * callbacks update the status box and buttons.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.U2D;
using UnityEngine.Assertions.Must;

namespace Handelabra.OneDeckDungeon.View
{
    public class PurchasePanel : MonoBehaviour
    {
        public TextMeshProUGUI TitleLabel;
        public TextMeshProUGUI BodyLabel;
        public TextMeshProUGUI BuyButtonLabel;
        public TextMeshProUGUI StatusLabel;
        public GameObject StatusBox;
        public Button BuyButton;
        public Button RestoreButton;
        public Button MoreButton;
        public Image BackgroundImage;
        public SpriteAtlas BackgroundAtlas;
        public ShowFullCard ShowFullCard;
        public GameObject LearnMorePanel;
        public Button LearnMoreBuyButton;
        public TextMeshProUGUI LearnMoreBuyButtonLabel;

        /// <summary>
        /// Null when no unpurchased product matches the card; the Buy button is hidden in that
        /// case.
        /// </summary>
        private Product _product;

        private Action<bool> _purchaseCallback;
        private Action _restorePurchasesCallback;
        /// <summary>
        /// True only while Configure found DLCManager neither initialized nor failed; Update clears
        /// it.
        /// </summary>
        private bool _waitingForInitialization;
        /// <summary>
        /// Kept so Update can run Configure again with the same card and callbacks.
        /// </summary>
        private CardController _card;

        public void Configure(CardController card, Action<bool> purchaseCallback, Action restorePurchasesCallback)
        {
            _card = card;
            _purchaseCallback = purchaseCallback;
            _restorePurchasesCallback = restorePurchasesCallback;

            ShowFullCard.Card = card;
            LearnMorePanel.SetActive(false);

            // The background sprite is named by the card's expansion identifier.
            BackgroundImage.sprite = BackgroundAtlas.GetSprite(card.ExpansionIdentifier);

            string title;
            string body;
            bool active = true;
            bool enableButtons = true;
            string buttonLabel;

            if (DLCManager.Initialized)
            {
                _waitingForInitialization = false;

                // Products are matched with the card type's name as payout subtype and the card
                // identifier as payout data.
                _product = DLCManager.FindProductToPurchase(card.CardType.ToString(), card.Identifier);

                if (_product != null)
                {
                    title = _product.metadata.localizedTitle;
                    if (!string.IsNullOrEmpty(title))
                    {
                        // The suffix is stripped, so a store title of Hero Pack (One Deck Dungeon)
                        // displays as Hero Pack.
                        title = title.Replace(" (One Deck Dungeon)", string.Empty);
                    }

                    body = _product.metadata.localizedDescription;

                    // With a price string of 4.99, the label becomes Buy for 4.99; an empty price
                    // string gets the store label instead.
                    if (string.IsNullOrEmpty(_product.metadata.localizedPriceString))
                    {
                        buttonLabel = "View In Store";
                    }
                    else
                    {
                        buttonLabel = string.Format("Buy for {0}", _product.metadata.localizedPriceString);
                    }

                    // Missing store metadata is filled field by field from the default catalog's
                    // entry with the same product ID; fields already present are kept.
                    if (string.IsNullOrEmpty(body) || string.IsNullOrEmpty(title))
                    {
                        ProductCatalog productCatalog = ProductCatalog.LoadDefaultCatalog();
                        ProductCatalogItem item = productCatalog.allProducts
                            .Where(p => p.id == _product.definition.id)
                            .FirstOrDefault();

                        if (item != null)
                        {
                            if (string.IsNullOrEmpty(title))
                            {
                                title = item.defaultDescription.Title;
                            }

                            if (string.IsNullOrEmpty(body))
                            {
                                body = item.defaultDescription.Description;
                            }
                        }
                    }
                }
                else
                {
                    // No matching product hides the Buy button but leaves the buttons
                    // interactable.
                    title = "Error";
                    body = "Could not find product, please contact support.";
                    buttonLabel = null;
                    active = false;
                }
            }
            else if (DLCManager.InitializationFailureReason != null)
            {
                _waitingForInitialization = false;

                title = "Error Contacting Store";

                // Each known failure reason has its own message; any other reason gets the generic
                // one.
                switch (DLCManager.InitializationFailureReason.Value)
                {
                    case InitializationFailureReason.AppNotKnown:
                        body = "App not known - please contact support.";
                        break;

                    case InitializationFailureReason.NoProductsAvailable:
                        body = "No products available - please contact support.";
                        break;

                    case InitializationFailureReason.PurchasingUnavailable:
                        body = "In-App Purchases are disabled. Please enable them in the Settings app.";
                        break;

                    default:
                        body = "Unknown initialization failure - please contact support.";
                        break;
                }

                // Failure hides Buy, disables the buy and restore buttons and leaves polling off,
                // so the panel stays this way until Configure is called again.
                buttonLabel = null;
                active = false;
                enableButtons = false;
            }
            else
            {
                // Loading is the only state that turns polling on.
                _waitingForInitialization = true;

                title = "Loading...";
                body = "Getting information from the store, please wait...";
                buttonLabel = null;
                active = false;
                enableButtons = false;
            }

            TitleLabel.text = title;
            BodyLabel.text = body;
            // Both buy labels share the text, which is null whenever no product is offered.
            BuyButtonLabel.text = buttonLabel;
            LearnMoreBuyButtonLabel.text = buttonLabel;

            BuyButton.gameObject.SetActive(active);

            // Any status left from an earlier purchase or restore is cleared on each Configure.
            StatusLabel.text = null;
            StatusBox.SetActive(false);
            EnableButtons(enableButtons);

            // The More button appears only for an offered product from the ForestOfShadows
            // expansion.
            MoreButton.gameObject.SetActive(active && card.ExpansionIdentifier == "ForestOfShadows");
        }

        private void Update()
        {
            if (_waitingForInitialization)
            {
                // Polling stops as soon as either outcome exists; Configure then sets the final
                // state.
                if (DLCManager.Initialized || DLCManager.InitializationFailureReason != null)
                {
                    _waitingForInitialization = false;
                    Configure(_card, _purchaseCallback, _restorePurchasesCallback);
                }
            }
        }

        /// <summary>
        /// Covers Buy, Restore and the learn-more Buy button; the More button is left as it is.
        /// </summary>
        private void EnableButtons(bool enable)
        {
            BuyButton.interactable = enable;
            RestoreButton.interactable = enable;
            LearnMoreBuyButton.interactable = enable;
        }

        public void BuyClicked()
        {
            // Buttons stay disabled for the whole purchase and are re-enabled by the success or
            // failure callback.
            EnableButtons(false);
            LearnMorePanel.SetActive(false);

            StatusBox.SetActive(true);
            StatusLabel.text = "Purchasing...";

            DLCManager.BuyProduct(_product,
                (args, validated) => {
                    Debug.Log("Success: " + args);

                    // A validated purchase hides every buy entry point; an unvalidated one leaves
                    // them so the player can try again.
                    if (validated)
                    {
                        StatusLabel.text = "Success!";
                        BuyButton.gameObject.SetActive(false);
                        MoreButton.gameObject.SetActive(false);
                        LearnMoreBuyButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        StatusLabel.text = "Failed to validate receipt. Please try again.";
                    }

                    // The panel's caller learns the validation result either way.
                    if (_purchaseCallback != null)
                    {
                        _purchaseCallback(validated);
                    }

                    EnableButtons(true);
                },
                (product, reason) => {
                    EnableButtons(true);

                    Debug.Log("Failure: " + reason);
                    string reasonText = null;

                    // Each store reason maps to a message; UserCancelled sets no text.
                    switch(reason)
                    {
                        case PurchaseFailureReason.DuplicateTransaction:
                            reasonText = "There is a duplicate transaction. Please try again.";
                            break;
                        case PurchaseFailureReason.ExistingPurchasePending:
                            reasonText = "An existing purchase is pending. Please try again.";
                            break;
                        case PurchaseFailureReason.PaymentDeclined:
                            reasonText = "Payment was declined. Please try again.";
                            break;
                        case PurchaseFailureReason.ProductUnavailable:
                            reasonText = "The product is unavailable. Please try again.";
                            break;
                        case PurchaseFailureReason.SignatureInvalid:
                            reasonText = "The signature is invalid. Please try again.";
                            break;
                        case PurchaseFailureReason.Unknown:
                            reasonText = "Unknown error. Please try again.";
                            break;
                        case PurchaseFailureReason.UserCancelled:
                            // Just go back to the store page without an error.
                            break;
                        default:
                            reasonText = "Failure reason unknown. Please try again.";
                            break;
                    }

                    StatusLabel.text = "Purchase failed: " + reasonText;

                    // Any failure reports false to the caller.
                    if (_purchaseCallback != null)
                    {
                        _purchaseCallback(false);
                    }
                },
                product => {
                    // A deferred purchase only changes the status; buttons stay disabled until a
                    // later success or failure callback.
                    StatusLabel.text = "Waiting for parental approval...";
                });
        }

        public void RestoreClicked()
        {
            StatusBox.SetActive(true);
            LearnMorePanel.SetActive(false);
            StatusLabel.text = "Restoring purchases...";

            // Restores go through the Apple extension only; when it is absent no callback arrives
            // and the status text stays.
            DLCManager.RestorePurchases(
                success => {
                    // On success the caller's restore callback runs and the status text is left as
                    // it is.
                    if (success)
                    {
                        if (_restorePurchasesCallback != null)
                        {
                            _restorePurchasesCallback();
                        }
                    }
                    else
                    {
                        StatusLabel.text = "Failed to restore purchases. Please try again.";
                    }
                });
        }
    }
}
