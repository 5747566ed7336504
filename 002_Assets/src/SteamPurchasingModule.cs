/*
 * Plugs a store registered under the name "Steam" into Unity IAP. Configure passes the binder
 * whatever the two factory methods return: the store first, then the catalog provider.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class SteamPurchasingModule : IPurchasingModule
{
    private Dictionary<string, string> _steamIDs;

    public SteamPurchasingModule(Dictionary<string, string> steamIDs)
    {
        _steamIDs = steamIDs;
    }

    public void Configure(IPurchasingBinder binder)
    {
        Debug.Log("SteamPurchasingModule.Configure");
        // The name given here is the key the store is registered under with the binder.
        binder.RegisterStore("Steam", InstantiateStore());
        binder.SetCatalogProvider(InstantiateCatalogProvider());
    }

    private IStore InstantiateStore()
    {
        return null;
    }

    private ICatalogProvider InstantiateCatalogProvider()
    {
        return null;
    }
}
