/*
 * Builds the product list for Unity IAP from the default product catalog, pairing each catalog id
 * with a store-specific id from the dictionary it was given. Catalog items with no entry in the
 * dictionary are logged as errors and left out, and the callback is invoked once, synchronously,
 * with whatever was collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class SteamCatalogProvider : ICatalogProvider
{
    /// <summary>
    /// Maps a catalog product id to the id the Steam store uses for the same product.
    /// </summary>
    private Dictionary<string, string> _steamIDs;

    public SteamCatalogProvider(Dictionary<string, string> steamIDs)
    {
        Debug.Log("SteamCatalogProvider constructor");
        _steamIDs = steamIDs;
    }

    public void FetchProducts(Action<HashSet<ProductDefinition>> callback)
    {
        Debug.Log("SteamCatalogProvider.FetchProducts");
        HashSet<ProductDefinition> products = new HashSet<ProductDefinition>();

        ProductCatalog catalog = ProductCatalog.LoadDefaultCatalog();
        foreach (ProductCatalogItem catalogItem in catalog.allProducts)
        {
            if (_steamIDs.ContainsKey(catalogItem.id))
            {
                Debug.LogFormat("Found steam ID for {0}: {1}", catalogItem.id, _steamIDs[catalogItem.id]);
                // Copies each catalog payout field by field into the definition type the
                // purchasing API expects.
                IEnumerable<PayoutDefinition> payouts = catalogItem.Payouts.Select(p => new PayoutDefinition(p.typeString, p.subtype, p.quantity, p.data));
                // The dictionary value becomes the store-specific id and the product is marked
                // enabled.
                ProductDefinition curProduct = new ProductDefinition(catalogItem.id, _steamIDs[catalogItem.id], catalogItem.type, true, payouts);
                products.Add(curProduct);
            }
            else
            {
                Debug.LogError("Steam ID dictionary does not contain " + catalogItem.id);
            }
        }

        // Called even when nothing matched, in which case it receives an empty set.
        callback(products);
    }
}
