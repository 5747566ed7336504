/*
 * Drives a hero panel's part in card-selection prompts and its item popouts.
 * ConfigureWithSelectCardActivation picks one of three UI paths by the activation's
 * SelectCardReason: item popouts for converting an item to experience, per-skill convert buttons
 * for converting a skill, or the single select-hero button for every other reason.
 * DeactivateSelectCard undoes the same path, and UpdateSelectCardEnabled toggles its
 * interactivity. The stored _selectCardActivation ties these calls together, so configure must
 * come before any update or deactivate. Outside a selection, ToggleItemPopouts lets the player
 * browse the hero's items.
 */
using TMPro;
using DG.Tweening;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Handelabra;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class HeroPanel : HeroCardView
    {
        public LayoutElement PortraitSpacerLayoutElement;
        public DiceBox DiceBox;
        public Button SelectHeroButton;
        public TextMeshProUGUI SelectHeroButtonLabel;

        public Button ItemParentButton;

        /// <summary>
        /// Holds the activation currently shown; null means no selection is in progress, which is
        /// the condition ToggleItemPopouts needs before it does anything.
        /// </summary>
        [System.NonSerialized]
        private SelectCardActivation _selectCardActivation;

        public void ConfigureWithSelectCardActivation(SelectCardActivation activation, UnityAction<CardController> completionHandler)
        {
            Debug.Log("HeroCardView.ConfigureWithSelectCardActivation: " + activation);
            _selectCardActivation = activation;

            if (activation.SelectCardReason == SelectCardsReason.ConvertingItemToExperience)
            {
                // Any popouts opened for browsing are cleared first, so only the selectable items
                // appear.
                HideItemPopouts();
                // Keeps only the choices that sit in this hero's item location, so a choice list
                // covering several heroes yields just this panel's items.
                var cards = activation.CardChoices.Where(c => c.OwnerLocationController.IsItemLocationOfHero(HeroCard));
                ShowItemPopouts(cards, completionHandler);
            }
            else if (activation.SelectCardReason == SelectCardsReason.ConvertingSkillToExperience)
            {
                foreach (CardController card in activation.CardChoices)
                {
                    // Matches a view by its SkillController's owner card; a choice with no
                    // matching view on this panel is skipped, so each panel shows buttons only for
                    // its own skills.
                    var skillView = SkillViews.Where(v => v.Controller is SkillController && (v.Controller as SkillController).OwnerCardController == card).FirstOrDefault();
                    if (skillView != null)
                    {
                        skillView.ShowConvertXPButton(completionHandler);
                    }
                }
            }
            else
            {
                SelectHeroButton.gameObject.SetActive(true);

                string label = activation.SelectCardReason.ToString();
                // A reason missing from SelectHeroButtonTitles keeps the raw enum name as the
                // label and pauses the editor via Debug.Break.
                if (GameConstants.SelectHeroButtonTitles.ContainsKey(activation.SelectCardReason))
                {
                    label = TextHelper.ReplaceTemplates(GameConstants.SelectHeroButtonTitles[activation.SelectCardReason]);
                }
                else
                {
                    Debug.LogWarning("Unhandled SelectCardReason: " + activation.SelectCardReason);
                    Debug.Break();
                }

                SelectHeroButtonLabel.text = label;

                // Clearing listeners before adding keeps a single handler when the panel is
                // configured again.
                SelectHeroButton.onClick.RemoveAllListeners();
                SelectHeroButton.onClick.AddListener(() =>
                {
                    completionHandler(HeroCard);
                });
            }

            // Applies the activation's current IsEnabled at once, since it now matches the stored
            // activation.
            UpdateSelectCardEnabled(activation);
        }

        public void DeactivateSelectCard(SelectCardActivation activation)
        {
            if (activation.SelectCardReason == SelectCardsReason.ConvertingItemToExperience)
            {
                HideItemPopouts();
            }
            else if (activation.SelectCardReason == SelectCardsReason.ConvertingSkillToExperience)
            {
                // Hides convert buttons on every skill view, not only the ones that were shown.
                foreach (SkillView skillView in _skillViews)
                {
                    skillView.HideConvertXPButton();
                }
            }
            else
            {
                SelectHeroButton.gameObject.SetActive(false);
                SelectHeroButton.onClick.RemoveAllListeners();
            }

            // From here on UpdateSelectCardEnabled ignores this activation and ToggleItemPopouts
            // works again.
            _selectCardActivation = null;
        }

        /// <summary>
        /// Acts only when given the activation stored by ConfigureWithSelectCardActivation; the
        /// return value tells the caller whether this panel handled it, so a panel never configured
        /// with it returns false and changes nothing.
        /// </summary>
        public bool UpdateSelectCardEnabled(SelectCardActivation activation)
        {
            bool updated = false;

            if (activation == _selectCardActivation)
            {
                updated = true;

                if (activation.SelectCardReason == SelectCardsReason.ConvertingItemToExperience)
                {
                    EnableItemPopouts(activation.IsEnabled);
                }
                else if (activation.SelectCardReason == SelectCardsReason.ConvertingSkillToExperience)
                {
                    EnableSkillPopouts(activation.IsEnabled);
                }
                else
                {
                    SelectHeroButton.interactable = activation.IsEnabled;
                }
            }

            return updated;
        }

        public void ToggleItemPopouts()
        {
            // Browsing is blocked during a selection so the player cannot hide the selectable
            // popouts; a hero with no items does nothing. The child count of PopoutItemParent
            // serves as the shown flag.
            if (HeroCard.NumberOfItems > 0 && _selectCardActivation == null)
            {
                if (PopoutItemParent.childCount > 0)
                {
                    HideItemPopouts();
                }
                else
                {
                    ShowItemPopouts();
                }
            }
        }

        public void ShowItemPopouts()
        {
            // The zero child count check stops a second call from stacking duplicate popouts.
            if (HeroCard.NumberOfItems > 0 && PopoutItemParent.childCount == 0)
            {
                ShowItemPopouts(HeroCard.ItemLocation.CardControllers);
            }
        }

        private void ShowItemPopouts(IEnumerable<CardController> cards, UnityAction<CardController> completionHandler = null)
        {
            foreach (var card in cards)
            {
                // One popout per card; the completion handler is null when browsing and set when
                // selecting.
                var itemInstance = Instantiate(PopoutItemViewPrefab, PopoutItemParent);
                itemInstance.gameObject.SetActive(true);
                itemInstance.Configure(card.ToEncounter(), completionHandler);
                // Shares this panel's full-card panel so a popout's full-card view opens in the
                // same place.
                itemInstance.EncounterCardView.ShowFullCard.FullCardPanel = ShowFullCard.FullCardPanel;
            }

            ItemGridCanvas.overrideSorting = true;

            // While popouts are open the stats show natural values; HideItemPopouts switches back
            // to totals.
            ShowNaturalStatValues();

            if (completionHandler != null)
            {
                // In selection mode the item parent button is disabled so the popouts cannot be
                // toggled shut before a choice is made.
                ItemParentButton.interactable = false;
            }
        }

        public void HideItemPopouts()
        {
            PopoutItemParent.DestroyAllChildren();
            ShowTotalStatValues();
            ItemGridCanvas.overrideSorting = false;
            ItemParentButton.interactable = true;
        }

        private void EnableItemPopouts(bool enable)
        {
            // Lowering sorting on the grid and on each child canvas, with every button disabled,
            // drops the selectable items back under other UI while the activation is disabled.
            ItemGridCanvas.overrideSorting = enable;
            Button[] items = PopoutItemParent.GetComponentsInChildren<Button>();
            foreach (Button item in items)
            {
                item.interactable = enable;
            }

            Canvas[] canvases = PopoutItemParent.GetComponentsInChildren<Canvas>();
            foreach (Canvas canvas in canvases)
            {
                canvas.overrideSorting = enable;
            }
        }

        private void EnableSkillPopouts(bool enable)
        {
            foreach (SkillView skillView in _skillViews)
            {
                // Skill views without a convert button are skipped.
                if (skillView.ConvertXPButton != null)
                {
                    skillView.ConvertXPButton.Button.interactable = enable;
                }
            }
        }
    }
}
