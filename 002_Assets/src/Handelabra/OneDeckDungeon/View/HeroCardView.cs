/*
 * Builds and keeps up to date the visible parts of a hero card from a HeroCardController: four
 * stat item views, a heroic feat view, skill views and poison tokens. Configure fills each
 * container only when its reference is assigned, then sizes the skill background and syncs the
 * poison tokens. Clear destroys what Configure created. Skill views and the heroic feat view share
 * the inherited skill view list, which RemoveSkillView searches and UpdateSkillBackgroundSize
 * counts. Poison tokens are plain children of PoisonTokenParent, so their count is that parent's
 * childCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View {
    public class HeroCardView : CardView {
        public GridLayoutGroup ItemGrid;
        public Canvas ItemGridCanvas;
        public RectTransform SkillsParent;
        public RectTransform HeroicFeatParent;
        public RectTransform PopoutItemParent;
        public RectTransform SkillBackground;
        public RectTransform PoisonTokenParent;

        public GameObject PoisonTokenPrefab;
        public ItemView ItemViewPrefab;
        public SkillView SkillViewPrefab;
        public SkillView HeroicFeatPrefab;
        public PopoutItemView PopoutItemViewPrefab;

        public bool ShowGainedItems = true;
        public bool ShowLearnedSkills = true;

        public SkillView HeroicFeatView { get; private set; }

        public HeroCardController HeroCard { get; private set; }

        #region Configure

        /// <summary>
        /// Expects a HeroCardController; the later stat and skill reads go through the result of
        /// the as cast.
        /// </summary>
        public override void Configure(CardController controller, bool frontSide) {
            base.Configure(controller, frontSide);

            var heroCardController = controller as HeroCardController;

            this.HeroCard = heroCardController;

            // Items are added in Strength, Agility, Magic, Health order, because GetItemView finds
            // a stat by child position. ShowGainedItems picks total values over innate ones.
            if (this.ItemGrid != null) {
                this.AddItemView(Item.Strength, ShowGainedItems ? heroCardController.TotalStrength : heroCardController.InnateStrength);
                this.AddItemView(Item.Agility, ShowGainedItems ? heroCardController.TotalAgility : heroCardController.InnateAgility);
                this.AddItemView(Item.Magic, ShowGainedItems ? heroCardController.TotalMagic : heroCardController.InnateMagic);
                this.AddItemView(Item.Health, ShowGainedItems ? heroCardController.TotalHealth : heroCardController.InnateHealth);
            }

            // The feat gets its own parent, but AddHeroicFeatView still records it in the skill
            // view list.
            if (this.HeroicFeatParent != null) {
                this.HeroicFeatView = this.AddHeroicFeatView(heroCardController.HeroicFeatController);
            }

            // The innate skill is always shown. Basic, talent and gained skills appear only with
            // ShowLearnedSkills, and the basic skill may be null.
            if (this.SkillsParent != null) {
                this.AddSkillView(heroCardController.InnateSkillController);
                if (ShowLearnedSkills) {
                    if (heroCardController.BasicSkillController != null) {
                        this.AddSkillView(heroCardController.BasicSkillController);
                    }
                    foreach (var skillController in heroCardController.TalentSkillControllers) {
                        this.AddSkillView(skillController);
                    }
                    foreach (var skillController in heroCardController.GainedSkillControllers) {
                        this.AddSkillView(skillController);
                    }
                }
                // Runs after every skill view exists, since the height comes from their count.
                this.UpdateSkillBackgroundSize();
            }

            // Token images are enabled here, so every token created during Configure counts as
            // visible.
            this.UpdatePoisonTokens(true);
        }

        /// <summary>
        /// Stretches SkillBackground to cover the skill grid, at two skills per row and without
        /// counting one entry of the list. Example: 5 views give ceil(4 / 2) = 2 rows. With
        /// cellSize.y 100 and spacing.y 10 the height is 5 + 200 + 10 = 215.
        /// </summary>
        public void UpdateSkillBackgroundSize() {
            if (this.SkillBackground != null) {
                // SkillsParent is dereferenced here, so it must be assigned whenever
                // SkillBackground is.
                var gridLayouGroup = this.SkillsParent.GetComponent<GridLayoutGroup>();
                if (gridLayouGroup != null) {

                    var numRows = Mathf.CeilToInt((SkillViews.Count()-1) / 2f);

                    // BEGIN MULTIPLAYER COMPATIBILITY LOGIC
                    // calculate number of rows to display for skill background in two areas:
                    // (1) single player
                    // (2) multiplayer
                    if (Card.GameController.NumberOfHeroes > 1) {
                        // The multiplayer calculation ensures that only two rows
                        // of skills are ever displayed to fit everything on the screen.
                        // The single player calculation has no maximum numRows value.
                        numRows = Math.Min(numRows, 2);
                    }
                    // END MULTIPLAYER COMPATIBILITY LOGIC

                    var skillGridHeight = 5 + gridLayouGroup.cellSize.y * numRows + gridLayouGroup.spacing.y * (numRows - 1);
                    // A negative y in offsetMin pushes the bottom edge below its anchor by the
                    // grid height, with the left edge kept at zero.
                    this.SkillBackground.offsetMin = new Vector2(0, -skillGridHeight);
                }
            }
        }

        #endregion
        #region Clear

        /// <summary>
        /// The heroic feat view lives under HeroicFeatParent, not SkillsParent, so it is destroyed
        /// separately and its property reset.
        /// </summary>
        public override void Clear() {
            base.Clear();

            if (this.ItemGrid != null) {
                this.ItemGrid.transform.DestroyAllChildren();
            }

            if (this.HeroicFeatView != null) {
                Destroy(this.HeroicFeatView.gameObject);
                this.HeroicFeatView = null;
            }

            if (this.SkillsParent != null) {
                this.SkillsParent.DestroyAllChildren();
            }
        }

        #endregion
        #region Items

        /// <summary>
        /// Uses the enum's numeric value as the child index. This matches only if Item values line
        /// up with the order Configure adds the views.
        /// </summary>
        public ItemView GetItemView(Item kind) {
            return this.ItemGrid.transform.GetChild((int)kind).GetComponent<ItemView>();
        }

        /// <summary>
        /// Activates the clone so it shows even when the prefab is stored inactive.
        /// </summary>
        private ItemView AddItemView(Item kind, int value) {
            var child = Instantiate(ItemViewPrefab, this.ItemGrid.transform);
            child.gameObject.SetActive(true);
            child.Configure(kind, value);
            return child;
        }

        #endregion
        #region Skills

        /// <summary>
        /// The feat view spans the full parent width. It shares this card's FullCardPanel, so
        /// opening it shows the same full-card panel.
        /// </summary>
        private SkillView AddHeroicFeatView(HeroicFeatController feat) {
            var child = Instantiate(HeroicFeatPrefab, this.HeroicFeatParent);
            child.gameObject.SetActive(true);
            child.Configure(feat, ShowSkillAvailability);
            child.SetWidth(HeroicFeatParent.rect.width);

            if (this.ShowFullCard != null && child.ShowFullCard != null) {
                child.ShowFullCard.FullCardPanel = this.ShowFullCard.FullCardPanel;
            }

            this._skillViews.Add(child);

            return child;
        }

        /// <summary>
        /// Names the clone after the skill's Identifier. Its width is the grid cell width when
        /// SkillsParent has a GridLayoutGroup, otherwise the parent's full width.
        /// </summary>
        public SkillView AddSkillView(SkillController skill) {
            var child = Instantiate(SkillViewPrefab, this.SkillsParent);
            child.gameObject.SetActive(true);
            child.Configure(skill, ShowSkillAvailability);
            child.name = skill.Identifier;

            var width = this.SkillsParent.rect.width;
            var grid = this.SkillsParent.GetComponent<GridLayoutGroup>();
            if (grid != null) {
                width = grid.cellSize.x;
            }
            child.SetWidth(width);

            if (this.ShowFullCard != null && child.ShowFullCard != null) {
                child.ShowFullCard.FullCardPanel = this.ShowFullCard.FullCardPanel;
            }

            this._skillViews.Add(child);

            return child;
        }

        /// <summary>
        /// Removes the first view whose Controller matches and does nothing if none does. The skill
        /// background is not resized here.
        /// </summary>
        public void RemoveSkillView(SkillController skill) {
            var child = this._skillViews.Where(v => v.Controller == skill).FirstOrDefault();
            if (child != null) {
                this._skillViews.Remove(child);
                Destroy(child.gameObject);
            }
        }

        #endregion
        #region Misc

        /// <summary>
        /// The loop walks the enum from Strength to Health, which relies on those four values being
        /// consecutive. Example: a stat of 5 with 2 from items shows 3.
        /// </summary>
        public void ShowNaturalStatValues() {
            for (Item item = Item.Strength; item <= Item.Health; item++) {
                var itemView = this.GetItemView(item);
                var value = this.HeroCard.GetStat(item).Value;
                var fromItems = this.HeroCard.GetStatFromItems(item);
                itemView.Configure(item, value - fromItems);
            }
        }

        /// <summary>
        /// Shows the stat value including what items add.
        /// </summary>
        public void ShowTotalStatValues() {
            for (Item item = Item.Strength; item <= Item.Health; item++) {
                var itemView = this.GetItemView(item);
                var value = this.HeroCard.GetStat(item).Value;
                itemView.Configure(item, value);
            }
        }

        /// <summary>
        /// Appends tokens without checking the hero's count. With enableImage false a token exists
        /// but is not counted by NumberOfVisiblePoisonTokens.
        /// </summary>
        public void AddPoisonTokens(int number, bool enableImage = true) {
            if (PoisonTokenParent != null && PoisonTokenPrefab != null) {
                Debug.Log("AddPoisonTokens: " + number, this);
                for (var i = 0; i < number; i++) {
                    var child = GameObject.Instantiate(PoisonTokenPrefab, PoisonTokenParent);
                    child.SetActive(true);
                    var image = child.GetComponent<Image>();
                    image.enabled = enableImage;
                }
            }
        }

        /// <summary>
        /// Takes tokens from the end. It stops quietly once none are left, even if number is
        /// larger.
        /// </summary>
        public void RemovePoisonTokens(int number) {
            if (PoisonTokenParent != null && PoisonTokenPrefab != null) {
                for (var i = 0; i < number; i++) {
                    if (PoisonTokenParent.childCount > 0) {
                        var child = PoisonTokenParent.GetChild(PoisonTokenParent.childCount - 1);
                        // Unity's Destroy is deferred to the end of the frame. Detaching first
                        // drops childCount at once, so the next pass picks a different child.
                        child.SetParent(null);
                        GameObject.Destroy(child.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Adds or removes tokens until the child count equals HeroCard.NumberOfPoisonTokens.
        /// </summary>
        public void UpdatePoisonTokens(bool enableImage = true) {
            if (PoisonTokenParent != null && PoisonTokenPrefab != null) {
                while (PoisonTokenParent.childCount < HeroCard.NumberOfPoisonTokens) {
                    var child = GameObject.Instantiate(PoisonTokenPrefab, PoisonTokenParent);
                    child.SetActive(true);
                    var image = child.GetComponent<Image>();
                    image.enabled = enableImage;
                }
                while (PoisonTokenParent.childCount > HeroCard.NumberOfPoisonTokens) {
                    var child = PoisonTokenParent.GetChild(PoisonTokenParent.childCount - 1);
                    // Without detaching, childCount would not fall before the deferred Destroy
                    // runs, and this while loop would never end.
                    child.SetParent(null);
                    GameObject.Destroy(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Counts only tokens that are active with their Image enabled, and returns 0 when
        /// PoisonTokenParent is unassigned.
        /// </summary>
        public int NumberOfVisiblePoisonTokens() {
            var result = 0;
            if (PoisonTokenParent != null)
            for (var i = 0; i < PoisonTokenParent.childCount; i++) {
                var child = PoisonTokenParent.GetChild(i);
                var image = child.GetComponent<Image>();
                if (child.gameObject.activeSelf && image.enabled) {
                    result++;
                }
            }
            return result;
        }


        #endregion
    }
}
