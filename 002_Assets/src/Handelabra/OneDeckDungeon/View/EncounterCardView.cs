/*
 * Encounter card view. After the base setup it replaces the image with the challenge's sprite,
 * configures the challenge view, and picks the combat or peril icon and the deck icon. It then
 * switches the experience and item pips on or off and creates a single skill view for the
 * encounter's skill or potion. Clear destroys the skill views under SkillParent, and Configure
 * calls it through the base, so each configured card holds no more than one skill view.
 */
using System;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class EncounterCardView : CardView
    {
        public ChallengeView ChallengeView;

        public RectTransform SkillParent;

        public SkillView SkillViewPrefab;

        public GameObject[] ExperienceIndicators;
        public GameObject[] ItemIndicators;
        
        public Image EncounterTypeImage;
        public Sprite CombatIconSprite;
        public Sprite PerilIconSprite;

        public Image DeckIconImage;
        public Sprite LeafSprite;
        public Sprite GateSprite;

        public override void Configure(CardController controller, bool frontSide)
        {
            base.Configure(controller, frontSide);

            EncounterCardController encounter = controller as EncounterCardController;

            //set the card image
            if (CardImage != null && CardImageSpriteAtlas != null)
            {
                // Overrides the sprite that the base class looked up by card identifier.
                string imageToUse = encounter.ChallengeController.Identifier;

                CardImage.sprite = CardImageSpriteAtlas.GetSprite(imageToUse);
            }

            if (ChallengeView != null)
            {
                ChallengeView.Configure(encounter.ChallengeController);
            }

            if (EncounterTypeImage != null)
            {
                if(encounter.EncounterType == EncounterType.Combat)
                {
                    EncounterTypeImage.sprite = CombatIconSprite;
                }
                else
                {
                    // Every encounter type other than Combat shows the peril icon.
                    EncounterTypeImage.sprite = PerilIconSprite;
                }
            }
            
            if (DeckIconImage != null)
            {
                // The leaf sprite is used for the expansion, the gate sprite otherwise; when the
                // chosen sprite is unassigned, the prefab's sprite stays. The icon is shown only
                // when the encounter has a gate or a leaf.
                if (controller.ExpansionIdentifier == "ForestOfShadows" && LeafSprite != null)
                {
                    DeckIconImage.sprite = LeafSprite;
                }
                else if (GateSprite != null)
                {
                    DeckIconImage.sprite = GateSprite;
                }

                DeckIconImage.gameObject.SetActive(encounter.HasGate || encounter.HasLeaf);
            }

            if(ExperienceIndicators != null)
            {
                for(int i=0;i<ExperienceIndicators.Length;i++)
                {
                    // Indicator i stays on while ExperiencePoints is greater than i; 2 points with
                    // four indicators lights the first two.
                    ExperienceIndicators[i].SetActive(encounter.ExperiencePoints > i);
                }
            }

            if(ItemIndicators != null)
            {
                for(int i=0;i<ItemIndicators.Length;i++)
                {
                    // The indicator at index i stands for the Item whose numeric value is i, so
                    // the array order has to follow the enum.
                    ItemIndicators[i].SetActive(encounter.Items.Contains((Item)i));
                }
            }

            if (SkillParent != null && SkillViewPrefab != null)
            {
                SkillView skillView = Instantiate(SkillViewPrefab, SkillParent);

                skillView.gameObject.SetActive(true);

                // A skill wins over a potion, and a potion never shows availability. With neither,
                // the new view stays unconfigured.
                if (encounter.SkillController != null)
                {
                    skillView.Configure(encounter.SkillController, ShowSkillAvailability);
                }
                else if(encounter.PotionController != null)
                {
                    skillView.Configure(encounter.PotionController, false);
                }
                
                //by setting the ShowFullCard of our detailed view to the ShowFullCard of the card cview, 
                //it means if we click the skillview, it shows the card view, of the card
                if (ShowFullCard != null && skillView.ShowFullCard != null)
                {
                    skillView.ShowFullCard.FullCardPanel = ShowFullCard.FullCardPanel;
                }

                skillView.SetWidth(SkillParent.rect.width);
                _skillViews.Add(skillView);
            }
        }

        public void RefreshChallengeView()
        {
            if (ChallengeView != null)
            {
                ChallengeView.Refresh();
            }
        }

        /// <summary>
        /// Destroys the skill view objects that the base Clear only drops from the list.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            if (SkillParent != null)
            {
                SkillParent.DestroyAllChildren();
            }
        }
    }
}
