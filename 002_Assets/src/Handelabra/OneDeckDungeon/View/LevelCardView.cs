/*
 * Fills a level card's labels from a LevelController: title, item and skill limits, potion gain,
 * bonus heroic dice and XP requirement. Each label is optional and skipped when unassigned.
 * TextMeshPro sprite tags put the potion, XP and arrow icons inline in the text.
 */
using System;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;

using UnityEngine;
using TMPro;

namespace Handelabra.OneDeckDungeon.View {
    public class LevelCardView : CardView {
        #region Prefabs

        public TextMeshProUGUI ItemLimitLabel;
        public TextMeshProUGUI SkillLimitLabel;
        public TextMeshProUGUI PotionLabel;
        public TextMeshProUGUI EncounterBonusLabel;
        public TextMeshProUGUI XPRequiredLabel;

        public GameObject LevelUpSuffix;

        public string EncounterBonusSuffix;
        public string SkillSuffix = "*";

        #endregion Prefabs
        #region Configure

        public override void Configure(CardController controller, bool frontSide) {
            base.Configure(controller, frontSide);

            var levelController = controller as LevelController;

            if (this.TitleLabel != null) {
                this.TitleLabel.text = String.Format("XP Level {0}", levelController.LevelNumber);
            }

            if (this.ItemLimitLabel != null) {
                // Picks singular or plural by count, e.g. 1 gives "1 item" and 3 gives "3 items".
                this.ItemLimitLabel.text = String.Format("{0} {1}",
                    levelController.MaximumNumberOfItems,
                    levelController.MaximumNumberOfItems == 1 ? "item" : "items");
            }

            if (this.SkillLimitLabel != null) {
                // With the default "*" suffix, 2 renders as "2 skills*".
                this.SkillLimitLabel.text = String.Format("{0} {1}{2}",
                    levelController.MaximumNumberOfSkills,
                    levelController.MaximumNumberOfSkills == 1 ? "skill" : "skills",
                    SkillSuffix);
            }

            if (this.PotionLabel != null) {
                // Level 1 shows the setup text. A higher level, e.g. 3 gaining 1 potion, shows
                // "+1" with the potion icon, then "for reaching level 3." at 40% size.
                var text = "1<sprite name=\"Potion\"><size=40%>during setup.";
                if (levelController.LevelNumber > 1) {
                    text = String.Format("+{0}<sprite name=\"Potion\"><size=40%> for reaching level {1}.",
                        levelController.NumberOfPotionTokensGained,
                        levelController.LevelNumber);
                }
                this.PotionLabel.text = text;
            }

            if (EncounterBonusLabel != null) {
                EncounterBonusLabel.text = string.Format("{0}{1}", levelController.NumberOfBonusHeroicDice, EncounterBonusSuffix);
            }

            if (this.XPRequiredLabel != null) {
                // ExperienceToLevelUp wins when both have values. When neither does, the label and
                // suffix keep whatever they showed before. LevelUpSuffix must be assigned whenever
                // this label is.
                if (levelController.ExperienceToLevelUp.HasValue) {
                    this.XPRequiredLabel.text = String.Format("{0}<sprite name=\"XP\">", levelController.ExperienceToLevelUp);
                    this.XPRequiredLabel.enableAutoSizing = false;
                    this.LevelUpSuffix.SetActive(true);
                } else if (levelController.ExperienceToGainPotionToken.HasValue) {
                    // Example: 10 XP for 1 potion renders as 10, XP icon, arrow, 1, potion icon.
                    // This longer text turns auto-sizing on so it fits, and the level-up suffix is
                    // hidden.
                    this.XPRequiredLabel.text = String.Format("{0}<sprite name=\"XP\"><sprite name=\"Arrow\">{1}<sprite name=\"Potion\">", levelController.ExperienceToGainPotionToken, levelController.NumberOfPotionTokensGained);
                    this.XPRequiredLabel.enableAutoSizing = true;
                    this.LevelUpSuffix.SetActive(false);
                }
            }
        }

        #endregion
    }
}
