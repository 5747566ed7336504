/*
 * Shows the current level card with experience pips and a button that converts experience into a
 * potion. Configure draws the pips; ConfigureWithActivation, UpdateActivationEnabled and
 * Deactivate drive the button and raise the panel's canvas while conversion is enabled.
 */
using TMPro;
using DG.Tweening;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Handelabra;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class LevelPanel : MonoBehaviour
    {
        public LevelCardView CardView;
        public Image[] ExperienceIndicators;
        public Button ConvertXPToPotionButton;
        public GridLayoutGroup ExperiencePanel;

        public Canvas Canvas;

        // XP INDICATORS
        public Sprite EarnedXPSprite;
        public Color EarnedXPColor;
        public Sprite UnearnedXPSprite;
        public Color UnearnedXPColor;

        public void Configure(LevelController level)
        {
            CardView.Configure(level, true);
            // Gives the full-card view every level card as context.
            CardView.ShowFullCard.ContextCards = level.GameController.LevelControllers.Cast<CardController>();

            int currentXP = level.CurrentLevelExperiencePoints;
            // The pip count comes from ExperienceToLevelUp, or from ExperienceToGainPotionToken
            // when that is null; with both null every pip is hidden.
            int? totalXP = level.ExperienceToLevelUp ?? level.ExperienceToGainPotionToken;

            for (int i = 0; i < ExperienceIndicators.Length; i++)
            {
                var indicator = ExperienceIndicators[i];

                // For example, 2 current XP out of 4 with six indicators shows pips 0 to 3, marks
                // 0 and 1 earned and hides 4 and 5; hidden pips still get their sprite set.
                bool turnOn = totalXP != null && i < totalXP;
                indicator.gameObject.SetActive(turnOn);

                UpdateXPIndicator(indicator, i < currentXP);
            }
        }

        public void UpdateXPIndicator(Image indicator, bool earned)
        {
            indicator.sprite = earned ? EarnedXPSprite : UnearnedXPSprite;
            indicator.color = earned ? EarnedXPColor : UnearnedXPColor;
        }

        public void ConfigureWithActivation(ConvertExperienceToPotionActivation activation, UnityAction completionHandler)
        {
            ConvertXPToPotionButton.gameObject.SetActive(true);
            ConvertXPToPotionButton.onClick.AddListener(completionHandler);
            UpdateActivationEnabled(activation);
        }

        public void Deactivate()
        {
            ConvertXPToPotionButton.onClick.RemoveAllListeners();
            ConvertXPToPotionButton.gameObject.SetActive(false);
            Canvas.overrideSorting = false;
        }

        public void UpdateActivationEnabled(ConvertExperienceToPotionActivation activation)
        {
            ConvertXPToPotionButton.interactable = activation.IsEnabled;
            // Sorting follows IsEnabled, lifting the panel above other UI only while conversion
            // can be done.
            Canvas.overrideSorting = activation.IsEnabled;
        }
    }
}
