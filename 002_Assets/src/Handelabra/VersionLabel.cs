/*
 * On start, writes Prefix plus BuildInfo.VersionString into a legacy Text, a TextMeshProUGUI, or
 * both, whichever are on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace Handelabra
{
    public class VersionLabel : MonoBehaviour
    {
        public string Prefix;

        void Start()
        {
            string text = Prefix + BuildInfo.VersionString;
            Text legacyText = GetComponent<Text>();
            if (legacyText != null) {
                legacyText.text = text;
            }
            TextMeshProUGUI tmText = GetComponent<TextMeshProUGUI>();
            if (tmText != null) {
                tmText.text = text;
            }
        }
    }
}
