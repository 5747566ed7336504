using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// On the new-game screen, names the initial potions chosen.
    /// </summary>
    public class TogglePotionButton : MonoBehaviour
    {
        /// <summary>
        /// Both fields are set in the inspector; UpdateLabels needs Label, while Button may be left
        /// empty.
        /// </summary>
        public TextMeshProUGUI Label;
        public Button Button;

        void Start()
        {
            if (this.Button != null)
            {
                this.Button.onClick.AddListener(Clicked);
            }
        }

        /// <summary>
        /// Steps to the next choice: Healing alone, then Cure with each basic potion (Antidote only with the Forest of Shadows deck).
        /// </summary>
        public void Clicked()
        {
            var newgame = NewGameDataContainer.Instance;
            var choices = new List<string[]> { new[] { "Healing" } };
            choices.AddRange(GameConstants.AvailableBasicPotions
                .Where(p => p != "Antidote" || newgame.DeckTypes.Contains(DeckType.ForestOfShadows))
                .Select(p => new[] { "Cure", p }));
            // A potion list that matches no choice gives -1, so the next click starts again at
            // Healing alone. With 4 choices, index 3 wraps to (3 + 1) % 4 = 0.
            int index = choices.FindIndex(c => c.SequenceEqual(newgame.Potions));
            newgame.Potions.Clear();
            // Potions is cleared and refilled in place rather than replaced, so anything holding
            // this list sees the new choice.
            newgame.Potions.AddRange(choices[(index + 1) % choices.Count]);
            UpdateLabels();
        }

        public void UpdateLabels()
        {
            this.Label.text = TextHelper.ReplaceTemplates("{Potion} " + NewGameDataContainer.Instance.Potions.ToRecursiveString(" & "));
        }
    }
}
