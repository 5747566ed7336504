/*
 * Shows a floor number as "Floor " followed by the number, e.g. 3 gives "Floor 3".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class FloorNumberView : MonoBehaviour
    {
        public TextMeshProUGUI Label;

        public void Configure(int number)
        {
            Label.text = "Floor " + number;
        }
    }
}
