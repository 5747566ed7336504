/*
 * Implements a Unity IAP store on Steam, where each product is a DLC whose store-specific ID is a
 * Steam app ID. Initialize must run first: it keeps the IAP callback, registers an overlay
 * listener and publishes the instance. RetrieveProducts reports ownership from DLC install state,
 * with titles taken from the default catalog. Purchase opens the DLC's store page and remembers
 * the product. When the overlay closes, CheckForPurchase checks whether the DLC is now installed,
 * reports the outcome to IAP and clears the pending product.
 */
using Steamworks;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;
using UnityEngine;
using System.Linq;
using UnityEngine.Purchasing;
using System;

public class SteamStore : IStore
{
	public static SteamStore Instance { get; private set; }

	IStoreCallback _callback;
	/// <summary>
	/// Kept in a field so the Steamworks callback registration stays referenced for as long as the
	/// store exists.
	/// </summary>
	Callback<GameOverlayActivated_t> _gameOverlayActivated;
	/// <summary>
	/// Holds one pending product at a time; a second Purchase before the check replaces the first.
	/// </summary>
	ProductDefinition _purchasingProduct;

	public void Initialize(IStoreCallback callback)
	{
		Debug.Log("SteamStore.Initialize");
		_callback = callback;

		_gameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);

		Instance = this;
	}
	public void RetrieveProducts(ReadOnlyCollection<ProductDefinition> products)
	{
		Debug.Log("SteamStore.RetrieveProducts");
		List<ProductDescription> productDescriptions = new List<ProductDescription> ();
		ProductCatalog catalog = ProductCatalog.LoadDefaultCatalog ();

		foreach(ProductDefinition product in products)
		{
			if (!string.IsNullOrEmpty (product.storeSpecificId)) 
			{
				Debug.LogFormat ("Found metadata for {0}: {1}", product.id, product.storeSpecificId);
				// The store-specific ID must be a decimal app ID, or uint.Parse throws.
				AppId_t id = new AppId_t (uint.Parse (product.storeSpecificId));
				string pricePlaceholder = null;
				string datePlaceholder = null;

				// An installed DLC gets a non-null receipt and a transaction id, so IAP sees it as
				// owned. Otherwise both stay null.
				if (SteamApps.BIsDlcInstalled (id)) 
				{
					pricePlaceholder = "true";
					datePlaceholder = DateTime.Now.ToString ();
				}

				Debug.Log ("Installed: " + pricePlaceholder);
				//get localized data from the catalog
				ProductCatalogItem catalogEntry = catalog.allProducts.Where (p => p.id == product.id).FirstOrDefault ();
				// Price fields are left null and zero; the title and description come from the
				// catalog entry with the same product id.
				ProductMetadata metadata = new ProductMetadata (null, catalogEntry.defaultDescription.Title, catalogEntry.defaultDescription.Description, null, 0);

				var placeholderDescription = new ProductDescription (product.storeSpecificId, metadata, pricePlaceholder, datePlaceholder);
				productDescriptions.Add (placeholderDescription);
			} 
			else
			{
				// Products without a Steam ID are left out of the list passed to
				// OnProductsRetrieved.
				Debug.LogErrorFormat ("Product does not have Steam specific ID: {0}", product.id);
			}
		}

		_callback.OnProductsRetrieved(productDescriptions);
	}
	public void Purchase(ProductDefinition product, string developerPayload)
	{
		string link = string.Format("https://store.steampowered.com/app/{0}", product.storeSpecificId);
		_purchasingProduct = product;

		//Open in Steam overlay if possible
		if (SteamManager.Initialized && SteamUtils.IsOverlayEnabled())
		{
			SteamFriends.ActivateGameOverlayToWebPage(link);
		}

		//Otherwise open up in browser
		else
		{
			// This path raises no overlay-close event, so the product stays pending until
			// CheckForPurchase is called directly.
			Application.OpenURL(link);
		}
	}
	public void FinishTransaction(ProductDefinition product, string transactionId)
	{
	}

	void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
	{
		//Did the Overlay Activate or Close?
		if (pCallback.m_bActive != 0)
		{
			Debug.Log("Steam Overlay has been activated");
		}
		else
		{
			Debug.Log("Steam Overlay has been closed");
			// Closing the overlay is the only signal here that a purchase flow may have ended.
			CheckForPurchase ();


		}
	}

	/// <summary>
	/// Success means the DLC is now installed and is reported with receipt "true" and the current
	/// time as transaction id. Anything else is reported as user-cancelled. With nothing pending,
	/// the call does nothing.
	/// </summary>
	public void CheckForPurchase()
	{
		//Have a product waiting for purchase
		if (_purchasingProduct != null)
		{
			AppId_t appId = new AppId_t(uint.Parse(_purchasingProduct.storeSpecificId));

			if (SteamApps.BIsDlcInstalled (appId)) 
			{
				_callback.OnPurchaseSucceeded(_purchasingProduct.storeSpecificId, "true", DateTime.Now.ToString());
			} 
			else 
			{
				PurchaseFailureDescription desc = new PurchaseFailureDescription(_purchasingProduct.storeSpecificId, PurchaseFailureReason.UserCancelled, "The DLC was not purchased.");
				_callback.OnPurchaseFailed(desc);
			}

			//Set product to null after
			_purchasingProduct = null;
		}
	}
}
