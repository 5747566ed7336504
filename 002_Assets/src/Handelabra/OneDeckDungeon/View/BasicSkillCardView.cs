using Handelabra.OneDeckDungeon.Engine.Controller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// Card view that adds one skill view under SkillParent for a basic skill card, after the base
    /// card setup.
    /// </summary>
    public class BasicSkillCardView : CardView
    {
        public RectTransform SkillParent;

        public SkillView SkillViewPrefab;

        public override void Configure(CardController controller, bool frontSide)
        {
            base.Configure(controller, frontSide);

            BasicSkillCardController basicSkillCardController = controller as BasicSkillCardController;

            if (SkillParent != null && SkillViewPrefab != null)
            {
                // The skill view is created even when the card has no skill controller. In that
                // case it stays unconfigured but is still sized and tracked.
                SkillView skillView = Instantiate(SkillViewPrefab, SkillParent);

                skillView.gameObject.SetActive(true);

                if (basicSkillCardController.SkillController != null)
                {
                    skillView.Configure(basicSkillCardController.SkillController, ShowSkillAvailability);
                }

                //by setting the ShowFullCard of our detailed view to the ShowFullCard of the card cview, 
                //it means if we click the skillview, it shows the card view, of the card
                if (ShowFullCard != null && skillView.ShowFullCard != null)
                {
                    skillView.ShowFullCard.FullCardPanel = ShowFullCard.FullCardPanel;
                }

                // Sized to the parent's current width so the skill view fills its slot.
                skillView.SetWidth(SkillParent.rect.width);
                _skillViews.Add(skillView);
            }
        }

        
    }
}
