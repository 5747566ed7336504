/*
 * Lists the player's active potions as SkillView entries under PotionsParent, with the
 * potion-token count in the title. Configure rebuilds the list from the GameController.
 * _potionViews mirrors the created views, so lookups, text refreshes and enabling changes reach
 * them without searching the hierarchy. TemporarilyDisableAllPotionViews and
 * RestorePotionViewsEnabled work as a pair: the first returns exactly the views it turned off, so
 * the second can turn back on only those.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.View;

namespace Handelabra.OneDeckDungeon.View
{
    public class PotionPanel : MonoBehaviour
    {
        public TextMeshProUGUI TitleLabel;
        public RectTransform PotionsParent;
        public FullCardPanel FullCardPanel;
        public SkillView SkillViewPrefab;

        public ScrollRect ScrollView;
        public GridLayoutGroup PotionsGrid;

        /// <summary>
        /// Must stay in step with PotionsParent's children; Clear empties both together.
        /// </summary>
        protected List<SkillView> _potionViews = new List<SkillView>();

        public void Configure(GameController gc)
        {
            Clear();

            UpdateTokens(gc.NumberOfPotionTokens);
            foreach(PotionController potion in gc.ActivePotionControllers)
            {
                AddPotionView(potion);
            }
            // A normalized position of 1 scrolls the list back to the top.
            ScrollView.verticalNormalizedPosition = 1f;
        }

        public void UpdateTokens(int numberOfTokens)
        {
            TitleLabel.text = string.Format("Potions: {0}", numberOfTokens);
        }

        public SkillView AddPotionView(PotionController potion)
        {
            SkillView newView = Instantiate(SkillViewPrefab, PotionsParent);
            newView.gameObject.SetActive(true);
            newView.Configure(potion, false);
            newView.name = potion.Identifier;
            // Matches the grid's cell width so each entry fits one grid cell.
            newView.SetWidth(PotionsGrid.cellSize.x);

            if(newView.ShowFullCard != null)
            {
                // Links the full-card preview to the encounter card that carries this potion; if
                // no such card is found, ShowFullCard stays unconfigured.
                EncounterCardController card = potion.GameController.EncounterCardControllers.Where(e => e.PotionController == potion).FirstOrDefault();
                if(card != null)
                {
                    newView.ShowFullCard.FullCardPanel = FullCardPanel;
                    newView.ShowFullCard.Card = card;
                }
            }

            _potionViews.Add(newView);

            return newView;
        }

        public void Clear()
        {
            PotionsParent.DestroyAllChildren();
            _potionViews.Clear();
        }

        public SkillView FindPotionView(PotionController potion)
        {
            SkillView skillView = _potionViews.Where(v => v.Controller == potion).FirstOrDefault();
            return skillView;
        }

        public void RefreshPotionText()
        {
            foreach(SkillView potionView in _potionViews)
            {
                potionView.RefreshText();
            }
        }

        public IEnumerable<SkillView> TemporarilyDisableAllPotionViews()
        {
            List<SkillView> disabled = new List<SkillView>();

            foreach(SkillView skillView in _potionViews)
            {
                // Only views that are both highlighted and clickable are touched, so views that
                // were already off are not switched on by the later restore.
                if (skillView.HighlightImage.isActiveAndEnabled && skillView.Button.interactable)
                {
                    disabled.Add(skillView);
                    skillView.SetHighlighted(false);
                    skillView.Button.interactable = false;
                }
            }

            return disabled;
        }

        public void RestorePotionViewsEnabled(IEnumerable<SkillView> views)
        {
            foreach(SkillView view in views)
            {
                view.SetHighlighted(true);
                view.Button.interactable = true;
            }
        }
    }
}
