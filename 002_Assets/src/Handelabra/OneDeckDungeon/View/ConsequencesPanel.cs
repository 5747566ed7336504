using Handelabra.OneDeckDungeon.Engine.Controller;
using TMPro;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// Shows what the heroes will suffer if the current challenge ends now: wounds, time and poison from the
    /// uncovered boxes, with what the effects in play add or prevent.
    /// </summary>
    public class ConsequencesPanel : MonoBehaviour
    {
        public TextMeshProUGUI WoundsLabel;
        public TextMeshProUGUI TimeLabel;
        public TextMeshProUGUI PoisonLabel;
        public GameObject WoundsGroup;
        public GameObject TimeGroup;
        public GameObject PoisonGroup;

        public void Configure(GameController gameController)
        {
            // Uses the same preview the Continue button checks before ending an encounter.
            var preview = gameController.GetCurrentConsequences(true);
            SetAmount(this.WoundsLabel, this.WoundsGroup, preview.TotalWoundsFromBoxesAndEffects);
            SetAmount(this.TimeLabel, this.TimeGroup, preview.TotalTimeFromBoxesAndEffects);
            SetAmount(this.PoisonLabel, this.PoisonGroup, preview.TotalPoisonFromBoxesAndEffects);
        }

        /// <summary>
        /// A group is hidden when its amount is zero or less, so an encounter with no consequences
        /// shows no groups. Null label or group references are skipped.
        /// </summary>
        private void SetAmount(TextMeshProUGUI label, GameObject group, int amount)
        {
            if (label != null)
            {
                label.text = amount.ToString();
            }
            if (group != null)
            {
                group.SetActive(amount > 0);
            }
        }
    }
}
