using TMPro;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// On the new-game screen, names the initial potions chosen.
    /// </summary>
    public class TogglePotionButton : MonoBehaviour
    {
        public TextMeshProUGUI Label;

        public void UpdateLabels()
        {
            this.Label.text = TextHelper.ReplaceTemplates("{Potion} " + NewGameDataContainer.Instance.Potions.ToRecursiveString(" & "));
        }
    }
}
