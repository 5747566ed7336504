/*
 * Displays one challenge box: a number label, a grid of consequence icons, and a background sprite
 * picked by die type and box width. As a DieTarget it reacts to dice dragged onto or off it, snaps
 * placed dice into place with DOTween tweens, and passes placements and removals to the handlers
 * given by ConfigureWithActivation. Configure must run before Refresh, UpdateNumberLabel or any
 * drag callback, because they read the stored box controller and the icon lists it builds. A
 * separate selection mode, entered by the other ConfigureWithActivation overload and left by
 * Deactivate, enables the button and reports the box through a completion handler when Clicked
 * runs.
 */
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// HighlightImage, PlacedDieScale, PlacedDieOrigin, _possibleDie and _originalDieScale are used
    /// here without being declared, so they come from the DieTarget base.
    /// </summary>
    public class ChallengeBoxView : DieTarget
    {
        public TextMeshProUGUI NumberLabel;

        public GridLayoutGroup IconGrid;

        public Image BackgroundImage;

        public SpriteAtlas BackgroundImageAtlas;

        public Button Button;

        public SpriteAtlas IconImageAtlas;

        public Image IconImagePrefab;

        /// <summary>
        /// Set only by Configure; Refresh, UpdateNumberLabel, the drag callbacks and the placement
        /// math all read it.
        /// </summary>
        [NonSerialized]
        private Engine.Controller.ChallengeBoxController _box;

        /// <summary>
        /// Placement and removal handlers from the die-placement ConfigureWithActivation; either
        /// may be null, and every call site checks before invoking.
        /// </summary>
        [NonSerialized]
        private Action<Die> _activationPlaceDieHandler;

        [NonSerialized]
        private Action<Die> _activationRemoveDieHandler;

        /// <summary>
        /// While null, CanUseDie rejects every die, so nothing can be dropped here.
        /// </summary>
        [NonSerialized]
        private Engine.Controller.ChallengeBoxActivation _challengeBoxActivation;

        [NonSerialized]
        private Engine.Controller.SelectChallengeBoxActivation _selectChallengeBoxActivation;

        /// <summary>
        /// Non-null only between the selection ConfigureWithActivation and Deactivate; Clicked does
        /// nothing outside that window.
        /// </summary>
        [NonSerialized]
        private Action<Engine.Controller.ChallengeBoxController> _selectChallengeBoxCompletionHandler;

        /// <summary>
        /// Non-null exactly when the last Configure saw IsArmor; Refresh compares this against the
        /// box to spot a change.
        /// </summary>
        private Image _armorIcon;

        /// <summary>
        /// These icon lists keep their counts so Refresh can tell whether the box's consequence
        /// values still match what is drawn.
        /// </summary>
        private IEnumerable<Image> _healthIcons;

        private IEnumerable<Image> _timeIcons;

        private IEnumerable<Image> _skullIcons;

        private IEnumerable<Image> _poisonIcons;

        public Engine.Controller.ChallengeBoxController Box { get { return _box; } }

        void Start()
        {
            if (HighlightImage != null)
            {
                HighlightImage.SetHighlighted(false);
            }
        }

        void Update()
        {
            if (IconGrid != null)
            {
                // A box 65 units tall gives factor 1 and 24-unit cells; 130 tall gives factor 2
                // and 48-unit cells. Running every frame keeps the icons in step with layout
                // resizing.
                float scaleFactor = (GetComponent<RectTransform>().rect.height / 65f);

                float iconCellSize = scaleFactor * 24f;
                IconGrid.cellSize = new Vector2(iconCellSize, iconCellSize);
            }
        }

        public void Configure(Engine.Controller.ChallengeBoxController box)
        {
            _box = box;

            // Old icons are destroyed first so that calling Configure again, as Refresh does, does
            // not stack a second set of icons.
            IconGrid.transform.DestroyAllChildren();

            UpdateNumberLabel();

            // The armor icon is added before the others, so it always leads the grid.
            if (box.IsArmor)
            {
                _armorIcon = AddIcon("Armor", 1).First();
            }
            else
            {
                _armorIcon = null;
            }
            
            // A count of zero, or a negative count, adds no icons and stores an empty list.
            _healthIcons = AddIcon("Health", box.ConsequenceWounds);
            _poisonIcons = AddIcon("Poison", box.ConsequencePoison);
            _timeIcons = AddIcon("Time", box.ConsequenceTime);
            _skullIcons = AddIcon("Skull", box.ConsequenceSkulls);

            // With no die type the background sprite and highlight colour are left as they were.
            if (box.DieType != null)
            {
                UpdateBackgroundSprite((box.DieType.Value));
            }
        }
        
        /// <summary>
        /// Shows "X" when BoxValue is null and the plain value for a single box. A multi box with a
        /// dynamic value and no dice shows X then the value in raised brackets using TextMeshPro
        /// voffset tags; with dice it shows total over target, e.g. two dice summing 7 on a box of
        /// 10 gives "7/10". A multi box with a fixed value and no dice shows the plain value.
        /// </summary>
        public void UpdateNumberLabel()
        {
            string label = "X";

            if (_box.BoxValue != null)
            {
                label = _box.BoxValue.ToString();
                if (_box.IsMultiBox)
                {
                    if (_box.HasDynamicBoxValue && _box.NumberOfDice == 0)
                    {
                        label = string.Format("X<voffset=2>[</voffset>{0}<voffset=2>]</voffset>", _box.BoxValue);
                    }
                    else if (_box.NumberOfDice > 0)
                    {
                        label = string.Format("{0}/{1}", _box.TotalDiceValue, _box.BoxValue);
                    }
                }
            }

            NumberLabel.text = label;
        }

        public void Refresh()
        {
            bool refreshNumberLabel = false;
            // && binds tighter than ||, so this tests that the armor state still matches the icon.
            // Only when it and all four icon counts match is a label update enough; any mismatch
            // rebuilds everything through Configure.
            if (_box.IsArmor && _armorIcon != null || !_box.IsArmor && _armorIcon == null)
            {
                if (_box.ConsequenceTime == _timeIcons.Count() &&
                    _box.ConsequenceWounds == _healthIcons.Count() &&
                    _box.ConsequenceSkulls == _skullIcons.Count() &&
                    _box.ConsequencePoison == _poisonIcons.Count())
                {
                    refreshNumberLabel = true;
                }
            }
            
            if (refreshNumberLabel)
            {
                UpdateNumberLabel();
            }
            else
            {
                Configure(_box);
            }
        }

        /// <summary>
        /// Stores handlers only; it does not touch the button or the highlight, which belong to the
        /// selection mode.
        /// </summary>
        public void ConfigureWithActivation(Engine.Controller.ChallengeBoxActivation activation, Action<Die> placeDieHandler, Action<Die> removeDieHandler)
        {
            _challengeBoxActivation = activation;
            _activationPlaceDieHandler = placeDieHandler;
            _activationRemoveDieHandler = removeDieHandler;
        }

        /// <summary>
        /// Unlike Start, this assumes HighlightImage is set.
        /// </summary>
        public void ConfigureWithActivation(Engine.Controller.SelectChallengeBoxActivation activation, Action<Engine.Controller.ChallengeBoxController> completionHandler)
        {
            Button.interactable = true;

            _selectChallengeBoxActivation = activation;
            _selectChallengeBoxCompletionHandler = completionHandler;

            HighlightImage.SetHighlighted(true);
        }

        /// <summary>
        /// Clears both selection fields so a later Clicked becomes a no-op.
        /// </summary>
        public void Deactivate(Engine.Controller.SelectChallengeBoxActivation activation)
        {
            Button.interactable = false;

            HighlightImage.SetHighlighted(false);

            _selectChallengeBoxActivation = null;
            _selectChallengeBoxCompletionHandler = null;
        }

        public void Clicked()
        {
            if (_selectChallengeBoxCompletionHandler != null)
            {
                _selectChallengeBoxCompletionHandler.Invoke(_box);
            }
        }

        /// <summary>
        /// The sprite name is the width prefix joined to the die type's name, so a multi box looks
        /// up a "2x1_" sprite and a single box a "1x1_" one. The highlight colour changes only when
        /// GameConstants has an entry for that die type; otherwise the previous colour stays.
        /// Nothing happens before Configure has set a box.
        /// </summary>
        public void UpdateBackgroundSprite(DieType dieType)
        {
            if (this.Box != null)
            {
                var spritePrefix = this.Box.IsMultiBox ? "2x1_" : "1x1_";

                var sprite = BackgroundImageAtlas.GetSprite(spritePrefix + dieType);
                BackgroundImage.sprite = sprite;

                if (GameConstants.BoxHighlightColors.ContainsKey(dieType))
                {
                    HighlightImage.HighlightEndColor = GameConstants.BoxHighlightColors[dieType];
                    HighlightImage.UpdateHighlightColor();
                }
            }
        }

        /// <summary>
        /// Halves the inherited scale when the box holds more than one die, e.g. 0.8 becomes 0.4,
        /// so the dice fit side by side.
        /// </summary>
        public float GetPlacedDieScale()
        {
            float scale = PlacedDieScale;
            if (_box != null)
            {
                var capacity = _box.GameController.GetChallengeBoxDiceCapacity(_box);
                if (capacity > 1)
                {
                    scale = scale * 0.5f;
                }
            }
            return scale;
        }

        /// <summary>
        /// Each icon is a new instance of the prefab parented to the grid, so the grid lays them
        /// out in creation order.
        /// </summary>
        private IEnumerable<Image> AddIcon(string kind, int number = 1)
        {
            var list = new List<Image>();

            for (var i = 0; i < number; i++)
            {
                var image = Instantiate(IconImagePrefab, IconGrid.transform);
                image.sprite = IconImageAtlas.GetSprite(kind);

                list.Add(image);
            }

            return list;
        }

        /// <summary>
        /// The activation alone decides validity; with no activation every die is refused.
        /// </summary>
        protected override bool CanUseDie(GameDie die)
        {
            var canUseDie = false;
            if (_challengeBoxActivation != null)
            {
                canUseDie = _challengeBoxActivation.IsValidDiePlacement(die.Die);
            }
            return canUseDie;
        }

        /// <summary>
        /// False when either the die or the box is null.
        /// </summary>
        private bool IsDiePlacedHere(GameDie die)
        {
            bool isDiePlacedHere = false;
            if (die != null && _box != null)
            {
                isDiePlacedHere = _box.Dice.Contains(die.Die);
            }
            return isDiePlacedHere;
        }

        /// <summary>
        /// Only dice already in this box are handled. An unlocked die is marked as the possible die
        /// so a drop back here counts, is grown back to its original scale, and is reported to the
        /// removal handler. A locked die on an armor box starts an endless pulse of the armor icon
        /// instead.
        /// </summary>
        protected override void OnDieDragStart(GameDie die, bool dieIsLocked)
        {
            base.OnDieDragStart(die, dieIsLocked);
            if (IsDiePlacedHere(die))
            {
                // Die is already placed here, and we're picking it up or trying to
                if (!dieIsLocked)
                {
                    _possibleDie = die;
                    // Scale the die back up when it's picked up
                    die.transform.DOScale(_originalDieScale, GameConstants.DieSnapDuration);
                    EffectsHelper.PlayEffect("RemoveDie", true, 1f, 0f, 1f);
                    if (_activationRemoveDieHandler != null)
                    {
                        _activationRemoveDieHandler.Invoke(die.Die);
                    }
                }
                else if (_armorIcon != null)
                {
                    // Loops of -1 with Yoyo scale up to 1.4 and back every 0.5 seconds until
                    // OnDieDragEnd kills the tween.
                    _armorIcon.transform.DOScale(1.4f, 0.5f).SetLoops(-1, LoopType.Yoyo);
                }
            }
        }

        protected override void OnDieDragged(GameDie die, bool dieIsLocked)
        {
            base.OnDieDragged(die, dieIsLocked);
            if (dieIsLocked && IsDiePlacedHere(die))
            {
                float distance = die.GetDistanceFromDragOrigin();
                // Color.Lerp clamps its factor to 0..1, so the background goes from white to full
                // green as the drag distance rises from 0 to 1 and stays green beyond that.
                BackgroundImage.color = Color.Lerp(Color.white, Color.green, distance);
            }
        }

        /// <summary>
        /// An unlocked die snaps here only if it is the current possible die. For any locked die,
        /// not only one placed here, an armor box stops the pulse and restores icon scale and
        /// background colour.
        /// </summary>
        protected override void OnDieDragEnd(GameDie die, bool dieIsLocked)
        {
            base.OnDieDragEnd(die, dieIsLocked);
            if (!dieIsLocked)
            {
                if (die != null)
                {
                    if (_possibleDie == die)
                    {
                        Debug.Log("Die dropped here!", this);
                        // Scale the die down when it's placed
                        die.transform.DOScale(GetPlacedDieScale(), GameConstants.DieSnapDuration);
                        // Move the die down onto a droppable target
                        Vector3 pos = GetPlacedDieLocation(die.Die, die.DiceBox);

                        die.transform.DOLocalMove(pos, GameConstants.DieSnapDuration);
                        EffectsHelper.PlayEffect("PlaceDie", true, 1f, 0f, 1f);
                        if (_activationPlaceDieHandler != null)
                        {
                            _activationPlaceDieHandler.Invoke(die.Die);
                        }
                    }
                }
            }
            else if (_armorIcon != null)
            {
                // Killing the endless yoyo first is required; otherwise it keeps running over the
                // scale-back tween.
                _armorIcon.transform.DOKill();
                _armorIcon.transform.DOScale(1, GameConstants.DieSnapDuration);
                BackgroundImage.DOColor(Color.white, GameConstants.DieSnapDuration);
            }
        }

        /// <summary>
        /// Multi boxes and boxes holding more than one die place each die under the PlacedDieOrigin
        /// child whose index is the die's position in the box, falling back to PlacedDieOrigin
        /// itself when there are too few children. Single boxes use this view's own rect. The dice
        /// box then turns the chosen rect into a local position at its PlacedDieY.
        /// </summary>
        public Vector3 GetPlacedDieLocation(Die die, DiceBox diceBox)
        {
            RectTransform parentRectTransform;
            if (_box.IsMultiBox || (_box.GameController.GetChallengeBoxDiceCapacity(_box) > 1))
            {
                // special case - multi box, has a capacity > 1, so we need to place the die in one of the empty placeholders
                parentRectTransform = this.PlacedDieOrigin;
                int? dieIndex = _box.Dice.IndexOf(die);
                if (dieIndex == null)
                {
                    dieIndex = _box.Dice.Count();
                }
                if (dieIndex != null)
                {
                    if (dieIndex != null && this.PlacedDieOrigin.childCount > dieIndex)
                    {
                        parentRectTransform = this.PlacedDieOrigin.GetChild(dieIndex.Value).GetComponent<RectTransform>();
                    }
                }
            }
            else
            {
                parentRectTransform = GetComponent<RectTransform>();
            }
            Vector3 placedPosition = diceBox.GetDieLocalPosition(parentRectTransform, diceBox.PlacedDieY);
            return placedPosition;
        }

        /// <summary>
        /// Tweens every die recorded in the box to its slot and placed scale over DiceMoveDuration.
        /// Dice with an owner need that owner as a key in the dictionary, whose indexer throws
        /// otherwise; ownerless dice use the first dice box, so the dictionary must not be empty.
        /// </summary>
        public void UpdatePlacedDiceLocations(Dictionary<Engine.Model.HeroCard, DiceBox> diceBoxes)
        {
            foreach (var die in _box.Dice)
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
                if (diceMasterDie != null)
                {
                    // Move the die down onto a droppable target
                    Vector3 pos = GetPlacedDieLocation(die, diceBox);
                    var scale = GetPlacedDieScale();
                    diceMasterDie.transform.DOLocalMove(pos, GameConstants.DiceMoveDuration);
                    diceMasterDie.transform.DOScale(scale, GameConstants.DiceMoveDuration);
                }
                else
                {
                    Debug.LogWarning("Could not find die to update placed location: " + die);
                }
            }
        }
    }
}
