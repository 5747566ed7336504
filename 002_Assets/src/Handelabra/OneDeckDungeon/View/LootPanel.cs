/*
 * Presents an encounter card's loot and reports the player's choice. For a ClaimLootActivation it
 * shows item, skill-or-potion and experience buttons, warnings and card views, and stores a
 * LootType handler; for a TakeNewLootActivation it raises the panel, shows instructions and stores
 * a parameterless handler. The button methods go through Finish, which calls and clears whichever
 * handler is set, so each activation reports at most once. Deactivate leaves only the chosen
 * option's button on screen, and OnDisable resets everything when the panel is hidden.
 */
using TMPro;
using DG.Tweening;
using System.Linq;
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Handelabra;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class LootPanel : MonoBehaviour
    {
        public EncounterCardView CardView;
        public TextMeshProUGUI SkillOrPotionLabel;
        public LootItemWarning ItemWarning;
        public LootSkillWarning SkillWarning;
        public Button ItemButton;
        public Button SkillOrPotionButton;
        public Button XPButton;

        public DungeonCardView DungeonCardView;

        public Canvas OverrideCanvas;

        public GameObject LootingPreventedIndicator;

        public Vector2 PotionSkillViewSize;

        /// <summary>
        /// Set by the claim-loot configure and cleared by Finish or Deactivate; null means no claim
        /// is pending.
        /// </summary>
        private Action<LootType> _claimLootCompletionHandler;

        /// <summary>
        /// Same role for the take-new-loot path, cleared by Finish or its own Deactivate.
        /// </summary>
        private Action _takeNewLootCompletionHandler;

        private void OnDisable()
        {
            // hide other components
            ItemButton.gameObject.SetActive(false);
            SkillOrPotionButton.gameObject.SetActive(false);
            XPButton.gameObject.SetActive(false);
            ItemWarning.gameObject.SetActive(false);
            SkillWarning.gameObject.SetActive(false);
            DungeonCardView.gameObject.SetActive(false);
            OverrideCanvas.overrideSorting = false;
            LootingPreventedIndicator.SetActive(false);

            foreach (GameObject itemIndicator in CardView.ItemIndicators)
            {
                // Returns each item indicator to unit scale so the next configure starts unscaled.
                itemIndicator.transform.localScale = Vector3.one;
            }
        }

        public void ConfigureWithActivation(ClaimLootActivation activation, Action<LootType> completionHandler)
        {
            _claimLootCompletionHandler = completionHandler;

            // decide whether to show buttons for the loot
            bool includeItem = activation.LootTypeChoices.Contains(LootType.Item);
            bool includeSkillOrPotion = activation.LootTypeChoices.Contains(LootType.SkillOrPotion);
            ItemButton.gameObject.SetActive(includeItem);
            SkillOrPotionButton.gameObject.SetActive(includeSkillOrPotion);
            // Experience is always offered, whatever LootTypeChoices contains.
            XPButton.gameObject.SetActive(true);

            // configure the card
            CardView.Configure(activation.EncounterCardWithLoot, true);

            // configure the DungeonCardView
            DungeonCardView.gameObject.SetActive(true);
            DungeonCardView.Configure(activation.GameController.DungeonCardController, true);

            // configure the skill button
            SkillOrPotionLabel.text = activation.HasSkillReward ? "Skill" : "Potion";

            SkillView skillView = CardView.SkillViews.First();
            // Clicking the skill card itself claims the skill or potion, the same as the button.
            skillView.ConfigureWithActivation(activation, ClaimSkillOrPotion);

            // show warnings, if needed, and enable/disable the buttons
            GameController gc = activation.GameController;
            if (includeItem)
            {
                // The item warning decides for itself whether to stay visible.
                ItemWarning.Configure(gc);
            }
            else
            {
                ItemWarning.gameObject.SetActive(false);
            }

            if (includeSkillOrPotion)
            {
                SkillWarning.Configure(activation.EncounterCardWithLoot);
            }
            else
            {
                SkillWarning.gameObject.SetActive(false);
            }

            // Runs after the warnings; inside it the reward checks can disable the skill-or-potion
            // choice even when IsEnabled is true.
            UpdateActivationEnabled(activation);

            if (!activation.HasSkillReward)
            {
                // sizeDelta appears to be initialized to the potion size by the prefab
                // so only need to handle skill cases
                SkillView view = CardView.SkillViews.First();
                view.GetComponent<RectTransform>().sizeDelta = PotionSkillViewSize;
            }
        }

        public void Deactivate(ClaimLootActivation activation)
        {
            // The selected type's button stays visible to show the choice while the others hide,
            // along with warnings for unchosen types. With nothing selected every button hides.
            LootType? selectedLootType = activation.SelectedLootType;

            ItemButton.gameObject.SetActive(selectedLootType == LootType.Item);
            if (selectedLootType != LootType.Item)
            {
                if (ItemWarning.gameObject.activeSelf)
                {
                    ItemWarning.gameObject.SetActive(false);
                }
            }

            XPButton.gameObject.SetActive(selectedLootType == LootType.Experience);

            SkillOrPotionButton.gameObject.SetActive(selectedLootType == LootType.SkillOrPotion);
            if (selectedLootType != LootType.SkillOrPotion)
            {
                if (SkillWarning.gameObject.activeSelf)
                {
                    SkillWarning.gameObject.SetActive(false);
                }
            }

            // Only the claim handler is cleared here; the take-new-loot handler has its own
            // Deactivate.
            this._claimLootCompletionHandler = null;
        }

        public void UpdateActivationEnabled(ClaimLootActivation activation)
        {
            ItemButton.interactable = activation.IsEnabled;
            XPButton.interactable = activation.IsEnabled;

            bool skillEnabled = activation.IsEnabled;

            // The skill-or-potion button and the skill card are disabled when the reward is a
            // potion the heroes cannot take, or a skill no hero can take.
            if (activation.HasPotionReward && !activation.CanHeroesTakeLootAsPotion())
            {
                skillEnabled = false;
            }
            else if (activation.HasSkillReward && !activation.CanAnyHeroTakeLootAsSkill())
            {
                skillEnabled = false;
            }

            SkillOrPotionButton.interactable = skillEnabled;

            SkillView view = CardView.SkillViews.First();
            view.Button.interactable = skillEnabled;
        }

        public void ConfigureWithActivation(TakeNewLootActivation activation, Action completionHandler)
        {
            _takeNewLootCompletionHandler = completionHandler;

            // Raises the panel's canvas above other UI until Deactivate lowers it.
            OverrideCanvas.overrideSorting = true;

            if (activation.LootType == LootType.Item)
            {
                ItemWarning.gameObject.SetActive(true);
                // Reuses the item warning label as instructions; every other loot type uses the
                // skill warning.
                ItemWarning.Label.text = TextHelper.ReplaceTemplates("Click the item to take it. You may replace an existing item instead.");
            }
            else
            {
                SkillWarning.gameObject.SetActive(true);
                SkillWarning.Label.text = TextHelper.ReplaceTemplates("Click the skill to learn it. You may replace an existing skill instead.");
            }
        }

        public void Deactivate(TakeNewLootActivation activation)
        {
            _takeNewLootCompletionHandler = null;

            OverrideCanvas.overrideSorting = false;
        }

        // these are to be called by buttons
        public void ClaimItem()
        {
            Finish(LootType.Item);
        }

        public void ClaimSkillOrPotion()
        {
            Finish(LootType.SkillOrPotion);
        }

        public void ClaimXP()
        {
            Finish(LootType.Experience);
        }

        /// <summary>
        /// Calls whichever handler is pending and clears it, so a second click does nothing; with
        /// neither set the call is ignored.
        /// </summary>
        private void Finish(LootType type)
        {
            if (_claimLootCompletionHandler != null)
            {
                _claimLootCompletionHandler(type);
                _claimLootCompletionHandler = null;
            }

            if (_takeNewLootCompletionHandler != null)
            {
                _takeNewLootCompletionHandler();
                _takeNewLootCompletionHandler = null;
            }
        }
    }
}
