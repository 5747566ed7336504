/*
 * Hides its GameObject at Awake when DLCHelper reports ProductID unpurchased; the check is not
 * repeated later.
 */
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class HideIfProductNotPurchased : MonoBehaviour
    {
        public string ProductID;

        void Awake()
        {
            if (!DLCHelper.IsProductPurchased(ProductID))
            {
                gameObject.SetActive(false);
            }
        }
    }
}
