/*
 * Steps Unity's quality level up or down and wraps around at either end. It keeps a label showing
 * Prefix plus the current level's name, and enables the increase and reduce buttons only where a
 * step is possible without wrapping.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra
{
    public class ToggleQualityButton : MonoBehaviour
	{
		public Text ToggleQualityButtonLabel;
		public Button IncreaseButton;
		public Button ReduceButton;

		public string Prefix;

		void Start()
		{
			UpdateQualityButton();	
		}

		void Update(){}

		public void ToggleQualityClicked()
		{
			// Always steps upward, so repeated clicks cycle through the levels and return to the
			// first.
			ChangeQuality(1);
		}

        public void IncreaseQuality()
        {
			ChangeQuality(1);   
        }

        public void ReduceQuality()
        {
			ChangeQuality(-1);
        }

		private void ChangeQuality(int change)
        {
			int current = QualitySettings.GetQualityLevel() + change;

			// With six levels (0–5), 5 + 1 wraps to 0 and 0 − 1 wraps to 5.
			if (current >= QualitySettings.names.Length) {
				current = 0;
			} else if (current < 0) {
				current = QualitySettings.names.Length - 1;
			}

			// false leaves out the expensive changes, such as anti-aliasing, when switching.
			QualitySettings.SetQualityLevel(current, false);
			UpdateQualityButton();
		}

		private void UpdateQualityButton()
		{
			int current = QualitySettings.GetQualityLevel();

			if (ToggleQualityButtonLabel != null) {
                var currentName = QualitySettings.names[current];
				ToggleQualityButtonLabel.text = Prefix + currentName;
			}

			if (IncreaseButton != null) {
				// The increase button is disabled at the top level and the reduce button at the
				// bottom, so only the toggle can wrap.
				IncreaseButton.interactable = current < QualitySettings.names.Length - 1;
			}

			if (ReduceButton != null) {
				ReduceButton.interactable = current > 0;
			}
		}
	}
}
