/*
 * Builds and tracks the child views that show a challenge or dungeon card under BoxParent: for a
 * foe an effect panel and boxes in rows, for a peril each shown option followed by its box, for a
 * boss rows of boxes, and for a dungeon one row per floor. Every build starts with Clear, which
 * destroys the children and empties the tracking lists, so the lists match what is on screen.
 * Those lists back the Find methods, Refresh, RemovePerilOption, UpdateBoxesWithPerilOption and
 * AddPlacedDice, which let callers reach a view through its engine controller and spawn dice
 * already sitting in boxes.
 */
using Handelabra.OneDeckDungeon.Engine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class ChallengeView : MonoBehaviour
    {
        public Transform BoxParent;
        public ChallengeBoxView Box1x1Prefab;
        public ChallengeBoxView Box1x1EmptyPrefab;
        public ChallengeBoxView Box2x1Prefab;
        public FoeEffectView FoeEffectPrefab;
        public PerilOptionView PerilOptionPrefab;
        public GameObject FoeBoxRowPrefab;
        public FloorNumberView FloorNumberPrefab;

        /// <summary>
        /// In ConfigureFloors, FloorNumberWidth sets the number view's minimum layout width and its
        /// label's vertical size, while FloorNumberHeight sets the label's horizontal size.
        /// </summary>
        public float FloorNumberWidth;
        public float FloorNumberHeight;

        /// <summary>
        /// When a floor's peril or combat boxes add up to a width of exactly 1, these flags let
        /// ConfigureFloors add an empty 1x1 box after them.
        /// </summary>
        public bool PadDungeonPeril;
        public bool PadDungeonCombat = true;

        /// <summary>
        /// When set, Configure turns child size control on for foes and off for perils on this
        /// object's own layout group.
        /// </summary>
        public bool AdjustLayoutSettings;

        /// <summary>
        /// When false, a peril that already has a current option shows only that option.
        /// </summary>
        public bool ShowAllPerilOptions;

        public VerticalLayoutGroup LayoutGroup;

        public bool AlignLeftForSplitLoot;

        /// <summary>
        /// Also holds the empty padding boxes, which are never configured, so their Box stays null.
        /// </summary>
        private List<ChallengeBoxView> _boxViews = new List<ChallengeBoxView>();
        
        private List<PerilOptionView> _perilOptionViews = new List<PerilOptionView>();

        /// <summary>
        /// Built in floor order, one per floor, which FindFloorEffectView relies on to look a floor
        /// up by position.
        /// </summary>
        private List<FoeEffectView> _floorEffectViews = new List<FoeEffectView>();

        private FoeEffectView _foeEffectView;

        public FoeEffectView FoeEffectView { get { return _foeEffectView; } }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Children are destroyed through DestroyAllChildren while the lists are emptied at once;
        /// the alignment is reset because a peril with split loot may have set it to UpperLeft.
        /// </summary>
        public void Clear()
        {
            this.BoxParent.DestroyAllChildren();
            _boxViews.Clear();
            _perilOptionViews.Clear();
            _floorEffectViews.Clear();
            _foeEffectView = null;
            if (LayoutGroup != null)
            {
                LayoutGroup.childAlignment = TextAnchor.UpperCenter;
            }
        }

        public void Configure(Engine.Controller.ChallengeController challenge)
        {
            this.Clear();

            // Only used when AdjustLayoutSettings is set, so the component is needed only then.
            var horizGrid = GetComponent<HorizontalOrVerticalLayoutGroup>();

            if (challenge.IsFoe)
            {
                if (AdjustLayoutSettings)
                {
                    horizGrid.childControlWidth = true;
                    horizGrid.childControlHeight = true;
                }

                var foeChallenge = challenge as Engine.Controller.FoeController;

                //Add effect
                if (foeChallenge.EffectController != null)
                {
                    _foeEffectView = Instantiate(this.FoeEffectPrefab, this.BoxParent);
                    _foeEffectView.gameObject.SetActive(true);

                    _foeEffectView.Configure(foeChallenge.EffectController);
                }

                //Add challenge boxes
                AddBoxesInRows(challenge);
            }
            else if (challenge.IsPeril)
            {
                if (AdjustLayoutSettings)
                {
                    horizGrid.childControlWidth = false;
                    horizGrid.childControlHeight = false;
                }

                var perilChallenge = challenge as Engine.Controller.PerilController;

                // An option is shown when ShowAllPerilOptions is set, when no option has been
                // chosen yet, or when it is the chosen one; e.g. with the flag off and the second
                // of two options chosen, only the second appears.
                foreach (var option in perilChallenge.PerilOptionControllers)
                {
                    if (ShowAllPerilOptions || perilChallenge.CurrentPerilOptionController == null || option == perilChallenge.CurrentPerilOptionController)
                    {
                        var perilOptionView = Instantiate(this.PerilOptionPrefab, this.BoxParent);
                        perilOptionView.gameObject.SetActive(true);

                        perilOptionView.Configure(option);
                        _perilOptionViews.Add(perilOptionView);

                        // Each box goes under BoxParent right after its option view, so the
                        // siblings alternate option, box, option, box.
                        AddBox(option.ChallengeBoxController, this.BoxParent);

                        //Split loot options should be left-aligned
                        if (option.LootType != null && AlignLeftForSplitLoot)
                        {
                            if (LayoutGroup != null)
                            {
                                LayoutGroup.childAlignment = TextAnchor.UpperLeft;
                            }
                        }
                    }
                }
            }
            else if (challenge.IsBoss)
            {
                // Bosses get rows only, with no effect panel and no layout adjustment.
                AddBoxesInRows(challenge);
            }
        }

        public void Refresh()
        {
            // Each box either updates its label or rebuilds itself, depending on whether its icons
            // still match its controller.
            foreach (var view in _boxViews)
            {
                view.Refresh();
            }
        }

        /// <summary>
        /// Fills rows until their width reaches 3, with 1x1 boxes counting 1 and 2x1 boxes counting
        /// 2, then starts a new row. Sizes 1, 2, 1, 1 give a row of 3 and a row of 2; sizes 1, 1, 2
        /// give a single row of width 4, since the check runs only after a box is added.
        /// </summary>
        private void AddBoxesInRows(Engine.Controller.ChallengeController challenge)
        {
            GameObject row = null;
            int lastGridWidth = 0;
            foreach (var box in challenge.ChallengeBoxControllers)
            {
                if (row == null)
                {
                    row = Instantiate(this.FoeBoxRowPrefab, this.BoxParent);
                    row.SetActive(true);
                }
                AddBox(box, row.transform);
                lastGridWidth += box.IsMultiBox ? 2 : 1;
                if (lastGridWidth >= 3)
                {
                    row = null;
                    lastGridWidth = 0;
                }
            }
        }

        /// <summary>
        /// The prefab is picked by box width and the instance is activated before Configure, then
        /// tracked so Find and Refresh can reach it.
        /// </summary>
        private ChallengeBoxView AddBox(Engine.Controller.ChallengeBoxController box, Transform parent)
        {
            var boxPrefab = box.IsMultiBox ? this.Box2x1Prefab : this.Box1x1Prefab;
            
            var boxView = Instantiate(boxPrefab, parent);
            boxView.gameObject.SetActive(true);

            boxView.Configure(box);
            _boxViews.Add(boxView);

            return boxView;
        }

        /// <summary>
        /// Builds one row per floor, or per active floor when onlyShowActive is set. With no
        /// encounter type each row holds, in order, the floor number, peril boxes, floor effect and
        /// combat boxes; Peril keeps only the peril boxes and Combat only the combat boxes.
        /// </summary>
        public void ConfigureFloors(Engine.Controller.DungeonCardController dungeon, bool onlyShowActive, EncounterType? encounterType = null, DieType? perilDieType = null)
        {
            this.Clear();

            var floors = onlyShowActive ? dungeon.ActiveDungeonFloorControllers : dungeon.DungeonFloorControllers;
            foreach (var floor in floors)
            {
                var row = Instantiate(this.FoeBoxRowPrefab, this.BoxParent);
                row.SetActive(true);
                
                if (encounterType == null && FloorNumberPrefab != null)
                {
                    var floorNumberView = Instantiate(this.FloorNumberPrefab, row.transform);
                    floorNumberView.gameObject.SetActive(true);

                    floorNumberView.Configure(floor.FloorNumber);
                    floorNumberView.GetComponent<LayoutElement>().minWidth = FloorNumberWidth;
                    var rect = floorNumberView.Label.GetComponent<RectTransform>();
                    rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, FloorNumberWidth);
                    rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, FloorNumberHeight);
                }

                if (encounterType == null || encounterType == EncounterType.Peril)
                {
                    var lastGridWidth = 0;
                    foreach (var box in floor.PerilChallengeBoxControllers)
                    {
                        var boxView = AddBox(box, row.transform);
                        lastGridWidth += box.IsMultiBox ? 2 : 1;
                        // Overrides the background set by Configure, so every peril box shows the
                        // given die type.
                        if (perilDieType != null)
                        {
                            boxView.UpdateBackgroundSprite(perilDieType.Value);
                        }
                    }
                    // Padding goes in only at a total width of exactly 1; widths of 0 or 2 are
                    // left alone.
                    if (PadDungeonPeril && lastGridWidth == 1 && Box1x1EmptyPrefab != null)
                    {
                        var boxView = Instantiate(this.Box1x1EmptyPrefab, row.transform);
                        boxView.gameObject.SetActive(true);
                        _boxViews.Add(boxView);
                    }
                }

                // Floor effects are built only for the full view, so FindFloorEffectView finds
                // nothing after a filtered build.
                if (encounterType == null && FoeEffectPrefab != null)
                {
                    var floorEffectView = Instantiate(this.FoeEffectPrefab, row.transform);
                    floorEffectView.gameObject.SetActive(true);
                    floorEffectView.Configure(floor);
                    _floorEffectViews.Add(floorEffectView);
                }

                if (encounterType == null || encounterType == EncounterType.Combat)
                {
                    var lastGridWidth = 0;
                    foreach (var box in floor.CombatChallengeBoxControllers)
                    {
                        AddBox(box, row.transform);
                        lastGridWidth += box.IsMultiBox ? 2 : 1;
                    }
                    if (PadDungeonCombat && lastGridWidth == 1 && Box1x1EmptyPrefab != null)
                    {
                        var boxView = Instantiate(this.Box1x1EmptyPrefab, row.transform);
                        boxView.gameObject.SetActive(true);
                        _boxViews.Add(boxView);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first tracked view whose Box is this controller, or null when none matches.
        /// </summary>
        public ChallengeBoxView FindChallengeBoxView(Engine.Controller.ChallengeBoxController box)
        {
            var boxView = _boxViews
                .Where(v => v.Box == box)
                .FirstOrDefault();
            return boxView;
        }

        public PerilOptionView FindPerilOptionView(Engine.Controller.PerilOptionController perilOption)
        {
            var perilOptionView = _perilOptionViews
                .Where(v => v.PerilOption == perilOption)
                .FirstOrDefault();
            return perilOptionView;
        }

        /// <summary>
        /// Floor numbers are taken to start at 1, so floor 1 maps to the first effect view; an
        /// index out of range yields null.
        /// </summary>
        public FoeEffectView FindFloorEffectView(Engine.Controller.DungeonFloorController floor)
        {
            var floorEffectView = _floorEffectViews.ElementAtOrDefault(floor.FloorNumber - 1);
            return floorEffectView;
        }

        /// <summary>
        /// The option view and its box view are removed separately, and each one that cannot be
        /// found logs its own warning instead of stopping the other.
        /// </summary>
        public void RemovePerilOption(Engine.Controller.PerilOptionController perilOption)
        {
            var perilOptionView = this.FindPerilOptionView(perilOption);
            if (perilOptionView != null)
            {
                Destroy(perilOptionView.gameObject);
                _perilOptionViews.Remove(perilOptionView);
            }
            else
            {
                Debug.LogWarning("Could not find peril option view to remove: " + perilOption);
            }

            var challengeBoxView = this.FindChallengeBoxView(perilOption.ChallengeBoxController);
            if (challengeBoxView != null)
            {
                Destroy(challengeBoxView.gameObject);
                _boxViews.Remove(challengeBoxView);
            }
            else
            {
                Debug.LogWarning("Could not find peril option challenge box view to remove: " + perilOption);
            }
        }

        /// <summary>
        /// Every tracked box, padding included, takes the option's die type; the option's box must
        /// have a die type, since reading Value on an empty nullable throws.
        /// </summary>
        public void UpdateBoxesWithPerilOption(Engine.Controller.PerilOptionController perilOption)
        {
            foreach (var boxView in _boxViews)
            {
                boxView.UpdateBackgroundSprite(perilOption.ChallengeBoxController.DieType.Value);
            }
            
        }

        /// <summary>
        /// Spawns a view for each die already recorded in a configured box, setting its scale and
        /// position directly with no tween. Dice that already have a view are left in place with a
        /// warning, so calling this twice does not duplicate them. Owner lookup and the ownerless
        /// fallback follow the same rules as in UpdatePlacedDiceLocations.
        /// </summary>
        public void AddPlacedDice(Dictionary<Engine.Model.HeroCard, DiceBox> diceBoxes)
        {
            foreach (var boxView in _boxViews)
            {
                if (boxView.Box != null)
                {
                    foreach (var die in boxView.Box.Dice)
                    {
                        DiceBox diceBox;
                        if (die.OwnerHeroCard != null)
                        {
                            diceBox = diceBoxes[die.OwnerHeroCard];
                        }
                        else
                        {
                            diceBox = diceBoxes.Values.First();
                        }
                        var diceMasterDie = diceBox.FindDie(die);
                        if (diceMasterDie == null)
                        {
                            var dieView = diceBox.SpawnDieAt(die, boxView.GetComponent<RectTransform>());
                            dieView.transform.localScale = Vector3.one * boxView.GetPlacedDieScale();
                            dieView.transform.localPosition = boxView.GetPlacedDieLocation(die, diceBox);
                        }
                        else
                        {
                            Debug.LogWarning("AddPlacedDice trying to add die again: " + die);
                        }
                    }
                }
            }
        }
    }
}
