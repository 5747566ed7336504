using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// Card view for a dungeon. The front shows the dungeon's floors and difficulty. The back shows
    /// the dungeon's boss.
    /// </summary>
    public class DungeonCardView : CardView
    {
        public ChallengeView ChallengeView;

        public TextMeshProUGUI BossHealthLabel;

        public TextMeshProUGUI BossEffectLabel;

        // A container that forces the Title Text to have a fixed width or height, used for the
        // Expandable/Contractable functionality
        public RectTransform TitleHeading;

        //The indicators we highlight to display the DungeonDifficulty of the current Dungeon
        public Image[] DifficultyIndicators;

        //only show floor that have encounters
        public bool OnlyShowActiveFloors;

        //color the difficulty using dungeon difficulty
        public bool AdjustTitleColorForDifficulty;
        
        /// <summary>
        /// encounterType and perilDieType are passed only to the front side's floor view. The back
        /// side ignores them.
        /// </summary>
        public void Configure(DungeonCardController dungeon, bool frontSide, EncounterType? encounterType = null, DieType? perilDieType = null)
        {
            base.Configure(dungeon, frontSide);
            
            if (frontSide)
            {
                if (ChallengeView != null)
                {
                    ChallengeView.ConfigureFloors(dungeon, OnlyShowActiveFloors, encounterType, perilDieType);
                }

                DisplayDifficulty(dungeon);
            }
            else
            {
                // The back side draws everything from the boss, so dungeon must not be null here.
                BossController bossController = dungeon.BossController;

                if (TitleLabel != null)
                {
                    TitleLabel.text = bossController.Title;
                }

                //set the card image
                if (CardImage != null && CardImageSpriteAtlas != null)
                {
                    // The boss art is looked up in the same atlas by the boss identifier, not the
                    // dungeon's.
                    CardImage.sprite = CardImageSpriteAtlas.GetSprite(bossController.Identifier);
                }

                if (ChallengeView != null)
                {
                    ChallengeView.Configure(bossController);
                }

                if (BossHealthLabel != null)
                {
                    BossHealthLabel.text = bossController.TotalHealth.ToString();
                }

                if (BossEffectLabel != null)
                {
                    BossEffectLabel.text = TextHelper.ReplaceTemplates(bossController.EffectController.Body, null);
                }
            }
        }

        
        public void DisplayDifficulty(DungeonCardController dungeon)
        {
            // Obtain which 'Color' corresponds to a DungeonDifficulty
            Color difficultyColor = GameConstants.DungeonDifficultyColors[dungeon.DungeonDifficulty];
            if (DifficultyIndicators != null)
            {
                for (int i = 0; i < DifficultyIndicators.Length; i++)
                {
                    // Indicator i is shown when the difficulty's integer value is at least i. A
                    // value of 0 shows only the first indicator, and a value of 2 shows indicators
                    // 0, 1 and 2. All shown indicators take the same color.
                    DifficultyIndicators[i].gameObject.SetActive((int)dungeon.DungeonDifficulty >= i);
                    DifficultyIndicators[i].color = difficultyColor;
                }
            }
            // Color the Title text to reflect the Dungeon Difficulty, this should be consistently applied throughout
            if (TitleLabel != null && AdjustTitleColorForDifficulty)
            {
                TitleLabel.color = difficultyColor;
            }
        }

         /// <summary>
         /// Routes base-typed calls to the dungeon overload. A controller that is not a
         /// DungeonCardController arrives there as null.
         /// </summary>
         public override void Configure(CardController controller, bool frontSide)
        {
            Configure(controller as DungeonCardController, frontSide);
        }
    }
}
