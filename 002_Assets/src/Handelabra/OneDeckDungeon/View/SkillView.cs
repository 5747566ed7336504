/*
 * Shows one skill, heroic feat or potion controller as a card and handles how the player activates
 * it, including dice dropped onto it. Configure stores the controller and passes it to a setup
 * method for its type. That setup writes the title and body, cost icons, availability tint and
 * title styling. The ConfigureWith… and Cancel… methods store or clear the activation and its
 * completion handlers, and Clicked, the die-drag overrides and the warning and confirm panels read
 * those shared fields before they call a handler. Hovering starts a full-size copy of the card on
 * its own overlay canvas, and HideFullSize tears that copy down on exit, disable, destroy and
 * cancel.
 */
using System;
using DG.Tweening;
using UnityEngine;
using TMPro;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Handelabra;
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine;
using UnityEngine.Events;
using System.Collections;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// Most references are set in the inspector, and many of them are null-checked (SquiggleImage,
    /// ConvertXPButton, WarningPanel, ConfirmationButton, TitleBackgroundImage and others). This
    /// lets one component serve both the compact card and the full-size copy built from
    /// FullSizePrefab.
    /// </summary>
    public class SkillView : DieTarget
    {
        public SkillView()
        {
        }

        [SerializeField]
        public TextMeshProUGUI TitleLabel;
        [SerializeField]
        public TextMeshProUGUI BodyLabel;
        [SerializeField]
        public LayoutElement LayoutElement;
        [SerializeField]
        public Button Button;
        [SerializeField]
        public CanvasGroup CanvasGroup;
        [SerializeField]
        public Canvas Canvas;
        [SerializeField]
        public Image IconImage;
        [SerializeField]
        public Sprite FreeSkillSprite;
        [SerializeField]
        public Sprite PotionSprite;
        /// <summary>
        /// ConfigureSkill gives every entry the same sprite, AgilityCostSprite or
        /// StrengthCostSprite, depending on the skill's cost die type.
        /// </summary>
        [SerializeField]
        public Image[] DieCostImages;
        [SerializeField]
        public Sprite AgilityCostSprite;
        [SerializeField]
        public Sprite StrengthCostSprite;
        [SerializeField]
        public Image MagicCostImage;
        [SerializeField]
        public TextMeshProUGUI MagicCostLabel;
        /// <summary>
        /// The entry at index i is shown when the cost is i + 1 dice. The children of each entry
        /// are the slots that GetPlacedDieLocation puts paid dice into.
        /// </summary>
        [SerializeField]
        public GameObject[] DieCostParents;
        [SerializeField]
        public ConvertXPButton ConvertXPButton;
        [SerializeField]
        public Image ScrollImage;
        [SerializeField]
        public GameObject[] UsedUpIndicators;
        /// <summary>
        /// ScrollImage shows NotUsedColor while the skill is available and UsedUpColor while it is
        /// used up or unavailable.
        /// </summary>
        [SerializeField]
        public Color NotUsedColor = Color.white;
        [SerializeField]
        public Color UsedUpColor;
        [SerializeField]
        public Image SquiggleImage;
        /// <summary>
        /// ConfigureHeroicFeat turns on the first NumberOfStoredPotionTokens entries and turns off
        /// the rest.
        /// </summary>
        [SerializeField]
        public Image[] PotionTokens;
        [SerializeField]
        public SelectEffectButton SelectEffectButtonPrefab;
        [SerializeField]
        public RectTransform SelectEffectButtonParent;
        [SerializeField]
        public GridLayoutGroup SelectEffectGrid;
        [SerializeField]
        public GameObject WarningPanel;
        [SerializeField]
        public TextMeshProUGUI WarningLabel;
        [SerializeField]
        public Button ConfirmationButton;
        [SerializeField]
        public CanvasGroup ConfirmationCanvasGroup;
        [SerializeField]
        public TextMeshProUGUI ConfirmationLabel;
        [SerializeField]
        public SkillView FullSizePrefab;
        [SerializeField]
        public ShowFullCard ShowFullCard;
        /// <summary>
        /// When true, RefreshText uses the effect's ShortBody instead of its Body.
        /// </summary>
        [SerializeField]
        public bool UseShortBody;
        [SerializeField]
        public Image TitleBackgroundImage;
        [SerializeField]
        public Sprite BasicSkillTitleSprite;
        [SerializeField]
        public TMP_ColorGradient BasicSkillTitleGradient;
        [SerializeField]
        public Sprite TalentTitleSprite;
        [SerializeField]
        public TMP_ColorGradient TalentTitleGradient;
        [SerializeField]
        public Sprite InnateSkillTitleSprite;
        [SerializeField]
        public TMP_ColorGradient InnateSkillTitleGradient;

        /// <summary>
        /// This is true only between ConfigureWithActivation and CancelActivation, and only while
        /// the stored activation reports itself enabled.
        /// </summary>
        public bool HasEnabledActivation
        {
            get
            {
                return _activation != null && _activation.IsEnabled;
            }
        }

        public BaseController Controller
        {
            get
            {
                return _controller;
            }
        }

        /// <summary>
        /// The card starts unhighlighted. Highlighting is turned on only by the activation
        /// configuration methods.
        /// </summary>
        void Start()
        {
            SetHighlighted(false);
        }

        void Update()
        {
        }

        /// <summary>
        /// Set by ConfigureWithActivation and cleared by CancelActivation. ShouldWarn,
        /// ShouldConfirm, ShowConfirm, CanUseDie and the drag handlers all branch on its runtime
        /// type.
        /// </summary>
        [NonSerialized]
        private Activation _activation;
        private System.Action _activationCompletionHandler;
        [NonSerialized]
        private SelectSkillActivation _selectSkillActivation;
        /// <summary>
        /// When set, this handler takes priority in Clicked over the ordinary activation handler.
        /// </summary>
        private System.Action _selectSkillActivationCompletionHandler;
        /// <summary>
        /// While true, RefreshText leaves BodyLabel unchanged.
        /// </summary>
        public bool PreventRefreshing;
        [NonSerialized]
        private BaseController _controller;

        private SkillView _fullSizeView;
        private Canvas _fullSizeCanvas;

        /// <summary>
        /// Holds the dice currently stuck to this card's RectTransform. A die is added when it is
        /// dropped here and removed when it is dragged off, and the set is emptied by
        /// CancelActivation. ShowWarningPanel hides and shows these dice.
        /// </summary>
        private System.Collections.Generic.HashSet<GameDie> _stuckDice = new System.Collections.Generic.HashSet<GameDie>();

        /// <summary>
        /// The body label's original left anchor and offset are captured once, on the first
        /// ConfigureSkill. A later configure can then undo the widening applied to passive skills.
        /// </summary>
        private bool _capturedOriginalBodyLabel;
        private Vector2 _originalBodyLabelAnchorMin;
        private Vector2 _originalBodyLabelOffsetMin;

        public float StoredDieScale = 0.5f;
        public float StoredDieVerticalOffset = 0.8f;
        /// <summary>
        /// GetStoredDieLocation adds these values to the dice-box position. The horizontal offset
        /// and the per-index spacing go on x, and the vertical offset goes on z.
        /// </summary>
        public float StoredDieHorizontalOffset = -1;
        public float StoredDieHorizontalSpacing = 0.8f;

        /// <summary>
        /// The full-size copy is placed on a separate root canvas, not under this object, so it has
        /// to be destroyed explicitly when this card goes away.
        /// </summary>
        void OnDisable()
        {
            HideFullSize();
        }

        void OnDestroy()
        {
            HideFullSize();
        }

        /// <summary>
        /// The body text comes from the effect controller that belongs to the card's controller
        /// type. Only heroic feats get the bold prefix, and only when OmitPrefix is false. For
        /// example, a feat whose body is "Heal 2" becomes "&lt;b&gt;Heroic Feat:&lt;/b&gt; Heal 2"
        /// after template replacement. Any other controller type leaves the label unchanged.
        /// </summary>
        public void RefreshText()
        {
            if (!this.PreventRefreshing && BodyLabel != null)
            {
                EffectController effectController = null;
                string str = string.Empty;
                if (_controller is HeroicFeatController)
                {
                    HeroicFeatController heroicFeatController = _controller as HeroicFeatController;
                    // For a heroic feat the controller itself acts as the effect controller.
                    // Skills and potions expose theirs through an EffectController property.
                    effectController = heroicFeatController;
                    if (!heroicFeatController.OmitPrefix)
                    {
                        str = "<b>Heroic Feat:</b> ";
                    }
                }
                else if (_controller is SkillController)
                {
                    SkillController skillController = _controller as SkillController;
                    effectController = skillController.EffectController;
                }
                else if (_controller is PotionController)
                {
                    effectController = (_controller as PotionController).EffectController;
                }

                if (effectController != null)
                {
                    string body = UseShortBody ? effectController.ShortBody : effectController.Body;
                    this.BodyLabel.text = str + TextHelper.ReplaceTemplates(body, null);
                }
            }
        }

        /// <summary>
        /// Controllers of other types are stored in _controller but get no visual setup.
        /// </summary>
        public void Configure(BaseController controller, bool showAvailability = false)
        {
            _controller = controller;

            if (controller is SkillController)
            {
                ConfigureSkill(controller as SkillController, showAvailability);
            }

            else if (controller is HeroicFeatController)
            {
                ConfigureHeroicFeat(controller as HeroicFeatController, showAvailability);
            }
            else if (controller is PotionController)
            {
                ConfigurePotion(controller as PotionController);
            }
        }

        /// <summary>
        /// This method sets the title, body, cost display, availability, full-card link and title
        /// styling for a skill, in that order.
        /// </summary>
        private void ConfigureSkill(SkillController skill, bool showAvailability)
        {
            if (BodyLabel != null && !_capturedOriginalBodyLabel)
            {
                RectTransform rect = BodyLabel.GetComponent<RectTransform>();
                _originalBodyLabelAnchorMin = rect.anchorMin;
                _originalBodyLabelOffsetMin = rect.offsetMin;
                _capturedOriginalBodyLabel = true;
            }

            ConfigureTitle(skill);
            RefreshText();

            if (IconImage != null)
            {
                RectTransform bodyRect = BodyLabel.GetComponent<RectTransform>();

                // Assume skill is not free and not passive
                if (SquiggleImage != null)
                {
                    SquiggleImage.gameObject.SetActive(true);
                }
                // Restoring the captured anchor and offset undoes the passive layout from an
                // earlier configure, so the same view can be reused for a different skill.
                bodyRect.anchorMin = _originalBodyLabelAnchorMin;
                bodyRect.offsetMin = _originalBodyLabelOffsetMin;

                // A free skill that is not passive skips both branches, so IconImage keeps its
                // current state and the body keeps the restored layout.
                if (!skill.IsFree)
                {
                    IconImage.gameObject.SetActive(false);

                    if (skill.IsCostMagic)
                    {
                        MagicCostImage.gameObject.SetActive(true);
                        MagicCostLabel.gameObject.SetActive(true);
                        // A missing CostAmount is shown as "X".
                        MagicCostLabel.text = skill.CostAmount.HasValue ? skill.CostAmount.ToString() : "X";

                        // The highlight colour comes from BoxHighlightColors and is keyed by the
                        // die type that pays for the skill.
                        HighlightImage.HighlightEndColor = GameConstants.BoxHighlightColors[DieType.Magic];
                    }
                    else
                    {
                        Sprite dieSprite;
                        // Any die type other than Agility gets the strength sprite.
                        if (skill.CostDieType == DieType.Agility)
                            dieSprite = AgilityCostSprite;
                        else
                            dieSprite = StrengthCostSprite;

                        for (int i = 0; i < DieCostImages.Length; i++)
                        {
                            DieCostImages[i].sprite = dieSprite;
                        }

                        // Exactly one cost layout is shown. A cost of 2 turns on index 1 only. If
                        // CostAmount is null, the lifted comparison is false for every index, so
                        // all of them are hidden.
                        for (int i = 0; i < DieCostParents.Length; i++)
                        {
                            DieCostParents[i].SetActive(i == skill.CostAmount - 1);
                        }

                        HighlightImage.HighlightEndColor = GameConstants.BoxHighlightColors[skill.CostDieType.Value];
                    }
                }
                else if (skill.IsPassive)
                {
                    IconImage.gameObject.SetActive(false);
                    if (SquiggleImage != null)
                    {
                        SquiggleImage.gameObject.SetActive(false);
                    }
                    RectTransform iconRect = IconImage.GetComponent<RectTransform>();
                    Vector2 anchorMin = bodyRect.anchorMin;
                    Vector2 offsetMin = bodyRect.offsetMin;
                    anchorMin.x = iconRect.anchorMin.x;
                    offsetMin.x = iconRect.offsetMin.x;
                    bodyRect.anchorMin = anchorMin;
                    bodyRect.offsetMin = offsetMin;
                }
            }

            if (showAvailability)
            {
                UpdateAvailability();
            }

            if (this.ShowFullCard != null)
            {
                this.ShowFullCard.Card = skill.OwnerCardController;
            }

            // Innate takes priority over basic, and basic over talent. A skill that is none of
            // these keeps the sprite and gradient it already has.
            if (this.TitleBackgroundImage != null)
            {
                Sprite titleSprite = TitleBackgroundImage.sprite;
                TMP_ColorGradient titleGradient = this.TitleLabel.colorGradientPreset;

                if (skill.IsInnateSkill)
                {
                    titleSprite = this.InnateSkillTitleSprite;
                    titleGradient = this.InnateSkillTitleGradient;
                }
                else if (skill.IsBasicSkill)
                {
                    titleSprite = this.BasicSkillTitleSprite;
                    titleGradient = this.BasicSkillTitleGradient;
                }
                else if (skill.IsTalentSkill)
                {
                    titleSprite = this.TalentTitleSprite;
                    titleGradient = this.TalentTitleGradient;
                }

                this.TitleBackgroundImage.sprite = titleSprite;
                this.TitleLabel.colorGradientPreset = titleGradient;
            }
            
        }

        /// <summary>
        /// An exhausted skill is marked as used and is not checked further, so it keeps
        /// UsedUpColor. Otherwise the skill is tinted as available unless the game is choosing a
        /// peril option and the skill cannot be activated right now.
        /// </summary>
        public void UpdateAvailability()
        {
            if (_controller is SkillController)
            {
                SkillController skill = _controller as SkillController;
                bool exhausted = skill.GameController.HasSkillBeenExhausted(skill);
                ShowSkillUsed(exhausted);

                // If it's not been used, check if it can be played 
                if (!exhausted)
                {
                    // Outside the ChoosePerilOption state this is always true.
                    bool canBePlayed = !_controller.GameController.IsCurrentState(StateType.ChoosePerilOption) || skill.GameController.CanBeActivatedNow(skill);
                    ShowSkillAvailable(canBePlayed);
                }
            }
        }

        private void ConfigureHeroicFeat(HeroicFeatController feat, bool showAvailability)
        {
            ConfigureTitle(feat);
            RefreshText();

            if (showAvailability)
            {
                // Availability depends on whether the owning hero can use a heroic feat now, not
                // on the feat itself.
                bool available = feat.GameController.CanUseHeroicFeat(feat.OwnerHeroCardController);
                ShowSkillAvailable(available);
            }

            if (PotionTokens != null)
            {
                for (int i = 0; i < PotionTokens.Length; i++)
                {
                    PotionTokens[i].gameObject.SetActive(i < feat.NumberOfStoredPotionTokens);
                }
            }

            if (this.ShowFullCard != null)
            {
                this.ShowFullCard.Card = feat.OwnerCardController;
            }
        }

        /// <summary>
        /// A potion gets its title, body and PotionSprite icon only. There is no cost or
        /// availability display for potions.
        /// </summary>
        private void ConfigurePotion(PotionController potion)
        {
            ConfigureTitle(potion);
            RefreshText();
            IconImage.sprite = PotionSprite;
        }

        /// <summary>
        /// Encounter-type template tokens are appended after the title without separators, then
        /// replaced. For example, a title "Dodge" that can be used in combat and peril but not in a
        /// boss fight becomes "Dodge {Combat}{Peril}{BossX}" before replacement.
        /// </summary>
        private void ConfigureTitle(ILimitEncounterTypes thing)
        {
            string encounterTypes = thing.Title + " ";
            if (thing.IsUsableInCombat)
            {
                encounterTypes += "{Combat}";
            }
            if (thing.IsUsableInPeril)
            {
                encounterTypes += "{Peril}";
            }
            if (!thing.IsUsableInBossFight)
            {
                encounterTypes += "{BossX}";
            }
            if (thing.IsUsableInBossFightOnly)
            {
                encounterTypes += "{Boss}";
            }
            TitleLabel.text = TextHelper.ReplaceTemplates(encounterTypes, null);
        }

        /// <summary>
        /// The current preferred aspect ratio is kept. For example, a 200×300 element resized to
        /// width 100 gets height 150. The effect-choice grid is set to two columns of half the
        /// width, and its row height is left unchanged.
        /// </summary>
        public void SetWidth(float width)
        {
            float aspect = this.LayoutElement.preferredWidth / this.LayoutElement.preferredHeight;
            this.LayoutElement.preferredWidth = width;
            this.LayoutElement.preferredHeight = width / aspect;

            if (this.SelectEffectGrid != null)
            {
                this.SelectEffectGrid.cellSize = new Vector2(width / 2, this.SelectEffectGrid.cellSize.y);
            }
        }

        /// <summary>
        /// A skill with a cost die type is paid by dragging dice, so its button starts
        /// non-interactable. Other activations are clickable when enabled. The availability tint
        /// follows IsEnabled either way.
        /// </summary>
        public void ConfigureWithActivation(Activation activation, System.Action completionHandler)
        {
            _activation = activation;
            _activationCompletionHandler = completionHandler;

            bool interactable = true;
            if (_controller is SkillController)
            {
                SkillController skill = _controller as SkillController;
                interactable = !skill.CostDieType.HasValue;
            }
            interactable &= activation.IsEnabled;
            this.Button.interactable = interactable;
            SetHighlighted(interactable);

            ShowSkillAvailable(activation.IsEnabled);
        }

        /// <summary>
        /// Returns the card to idle: no handlers, no highlight, no full-size copy, and an empty
        /// stuck-die set. The set is emptied, but the dice themselves are not moved here.
        /// </summary>
        public void CancelActivation(Activation activation)
        {
            this.Button.interactable = false;
            _activation = null;
            _activationCompletionHandler = null;
            SetHighlighted(false);
            HideFullSize();
            _stuckDice.Clear();
        }

        /// <summary>
        /// Calls for any activation other than the stored one are ignored. For a die-cost skill
        /// with a dice box, enabling starts observing the box and keeps the button off, because
        /// payment happens by dropping dice. Disabling stops observing the box. Without a dice box,
        /// the button simply follows enabled.
        /// </summary>
        public void SetActivationEnabled(Activation activation, bool enabled, DiceBox diceBox)
        {
            if (activation == _activation)
            {
                bool interactable = enabled;
                if (diceBox != null && activation is SkillActivation)
                {
                    SkillActivation skillActivation = activation as SkillActivation;
                    if (skillActivation.SkillController.CostDieType.HasValue)
                    {
                        if (enabled)
                        {
                            ObserveDiceBox(diceBox);
                            interactable = false;
                        }
                        else
                        {
                            StopObservingDiceBox(diceBox);
                        }
                    }
                }
                this.Button.interactable = interactable;
                SetHighlighted(interactable);
                ShowSkillAvailable(enabled);
            }
        }

        /// <summary>
        /// One button is created per effect choice. Each button hides the full-size copy before
        /// passing the chosen effect to the handler. The buttons stay until
        /// CancelSelectEffectActivation destroys them.
        /// </summary>
        public void ConfigureWithSelectEffectActivation(SelectEffectActivation activation, System.Action<EffectChoice> completionHandler)
        {
            foreach (EffectChoice effectChoice in activation.EffectChoices)
            {
                SelectEffectButton selectEffectButton = Instantiate<SelectEffectButton>(this.SelectEffectButtonPrefab, this.SelectEffectButtonParent);
                selectEffectButton.gameObject.SetActive(true);
                selectEffectButton.Configure(effectChoice, delegate(EffectChoice selectedChoice)
                {
                    HideFullSize();
                    completionHandler(selectedChoice);
                });
            }
            this.SelectEffectButtonParent.gameObject.SetActive(true);
        }

        public void CancelSelectEffectActivation()
        {
            this.SelectEffectButtonParent.transform.DestroyAllChildren();
            this.SelectEffectButtonParent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Both interactability and each button canvas's overrideSorting follow the activation's
        /// IsEnabled.
        /// </summary>
        public void UpdateSelectEffectActivationEnabled(SelectEffectActivation activation)
        {
            SelectEffectButton[] selectEffectButtons = this.SelectEffectButtonParent.GetComponentsInChildren<SelectEffectButton>();
            foreach (SelectEffectButton selectEffectButton in selectEffectButtons)
            {
                selectEffectButton.Button.interactable = activation.IsEnabled;
                selectEffectButton.GetComponent<Canvas>().overrideSorting = activation.IsEnabled;
            }
        }

        /// <summary>
        /// Selecting a skill is always clickable. The stored handler takes priority in Clicked.
        /// </summary>
        public void ConfigureWithSelectSkillActivation(SelectSkillActivation activation, System.Action completionHandler)
        {
            this.Button.interactable = true;
            SetHighlighted(true);
            ShowSkillAvailable(true);

            _selectSkillActivation = activation;
            _selectSkillActivationCompletionHandler = completionHandler;
        }

        public void CancelSelectSkillActivation()
        {
            this.Button.interactable = false;
            SetHighlighted(false);
            ShowSkillAvailable(false);

            _selectSkillActivation = null;
            _selectSkillActivationCompletionHandler = null;
        }

        /// <summary>
        /// These PlayerPrefsX keys default to confirming heroic feats and potions but not free
        /// skills. Non-free skills never ask for confirmation.
        /// </summary>
        private bool ShouldConfirm()
        {
            bool result = false;

            // Using a Heroic Feat
            if (_activation is HeroicFeatActivation)
            {
                result = PlayerPrefsX.GetBool("ConfirmHeroicFeat", true);
            }
            else if (_activation is PotionActivation)
            {
                result = PlayerPrefsX.GetBool("ConfirmPotion", true);
            }
            else if (_activation is SkillActivation)
            {
                SkillActivation skillActivation = _activation as SkillActivation;
                if (skillActivation.SkillController.IsFree)
                {
                    result = PlayerPrefsX.GetBool("ConfirmFreeSkill", false);
                }
            }

            return result;
        }

        /// <summary>
        /// HideConfirm is scheduled by name through Invoke and CancelInvoke, so its name must stay
        /// as it is.
        /// </summary>
        private void HideConfirm()
        {
            this.ShowConfirm(false);
        }

        /// <summary>
        /// The label is chosen by activation type. An animated show resets alpha to 0 and fades it
        /// in. An animated hide fades out and deactivates the button when the fade completes. A
        /// non-animated call sets visibility at once and leaves alpha at 1.
        /// </summary>
        private void ShowConfirm(bool show, bool animated = true)
        {
            if (this.ConfirmationButton != null)
            {
                if (this.ConfirmationLabel != null)
                {
                    if (_activation is HeroicFeatActivation)
                    {
                        this.ConfirmationLabel.text = "Use Heroic Feat";
                    }
                    else if (_activation is PotionActivation)
                    {
                        this.ConfirmationLabel.text = "Drink Potion";
                    }
                    else if (_activation is SkillActivation)
                    {
                        this.ConfirmationLabel.text = "Use Skill";
                    }
                }

                if (animated)
                {
                    if (show)
                    {
                        this.ConfirmationButton.gameObject.SetActive(true);
                        this.ConfirmationCanvasGroup.alpha = 0;
                        this.ConfirmationCanvasGroup.DOFade(1, GameConstants.FadeDuration);
                    }
                    else
                    {
                        this.ConfirmationCanvasGroup.DOFade(0, GameConstants.FadeDuration).OnComplete(() => this.ConfirmationButton.gameObject.SetActive(false));
                    }
                }
                else
                {
                    this.ConfirmationButton.gameObject.SetActive(show);
                    this.ConfirmationCanvasGroup.alpha = 1;
                }
            }
        }

        /// <summary>
        /// Potion and skill activations warn when their effect is limited by the current peril.
        /// Heroic feats never warn.
        /// </summary>
        private bool ShouldWarn()
        {
            bool result = false;
            if (_activation is PotionActivation)
            {
                PotionActivation potionActivation = _activation as PotionActivation;
                if (potionActivation.IsEffectLimitedByPeril())
                {
                    result = true;
                }
            }
            // Skill Activation
            else if (_activation is SkillActivation)
            {
                SkillActivation skillActivation = _activation as SkillActivation;
                if (skillActivation.IsEffectLimitedByPeril())
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// The warning panel takes precedence over the confirm button. Only when neither is needed
        /// does the activation run immediately.
        /// </summary>
        public void Clicked()
        {
            // Selecting a Skill on the Peril conditions tracker
            if (_selectSkillActivationCompletionHandler != null)
            {
                _selectSkillActivationCompletionHandler();
            }

            // Using a Talent Skill, Peril Option, Heroic Feat or Potion
            else if (_activationCompletionHandler != null)
            {
                bool warn = ShouldWarn();
                bool confirm = ShouldConfirm();

                if (warn)
                {
                    ShowWarningPanel(true);
                }
                else if (confirm)
                {
                    ShowConfirm(true);
                    // Cancels an auto-hide that OnPointerExit may have scheduled, so the confirm
                    // button that was just opened is not closed two seconds later.
                    this.CancelInvoke("HideConfirm");
                }
                else
                {
                    // The handler runs first. Only after that does the view report payment
                    // finished, for skill activations that rely on the view to do so.
                    this._activationCompletionHandler();
                    if (this._activation is SkillActivation)
                    {
                        SkillActivation skillActivation = this._activation as SkillActivation;
                        if (skillActivation.DoesRequireViewToFinishPayment)
                        {
                            skillActivation.FinishedPayment();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both the warning panel and the confirm button lead here. Both are closed, along with the
        /// full-size copy, and then the same handler-then-FinishedPayment order as in Clicked is
        /// followed.
        /// </summary>
        public void ConfirmActivationClicked()
        {
            ShowWarningPanel(false);
            ShowConfirm(false);
            HideFullSize();
            if (_activationCompletionHandler != null)
            {
                _activationCompletionHandler();
                if (_activation is SkillActivation)
                {
                    SkillActivation skillActivation = _activation as SkillActivation;
                    if (skillActivation.DoesRequireViewToFinishPayment)
                    {
                        skillActivation.FinishedPayment();
                    }
                }
            }
        }

        public void WarningCancelClicked()
        {
            this.ShowWarningPanel(false);
        }

        public void SetHighlighted(bool highlight)
        {
            if (this.HighlightImage != null)
            {
                this.HighlightImage.SetHighlighted(highlight);
            }
        }

        /// <summary>
        /// The position starts at this card's point in the dice box. The x and z offsets are added,
        /// then x is shifted by the die's index in its owner location. For example, index 2 with
        /// spacing 0.8 and offset -1 moves x by +0.6.
        /// </summary>
        public Vector3 GetStoredDieLocation(Die die, DiceBox diceBox)
        {
            Vector3 localPosition = diceBox.GetDieLocalPosition(this.GetComponent<RectTransform>(), diceBox.PlacedDieY);
            localPosition.z += StoredDieVerticalOffset;
            localPosition.x += StoredDieHorizontalOffset;
            var index = die.OwnerLocation.Dice.IndexOf(die);
            localPosition.x += index.Value * StoredDieHorizontalSpacing;
            return localPosition;
        }

        /// <summary>
        /// Only heroic feats have stored dice. Each stored die that has an object in the dice box
        /// is tweened to its stored position, and dice without one are skipped.
        /// </summary>
        public void RepositionStoredDice(DiceBox diceBox)
        {
            if (_controller is HeroicFeatController)
            {
                HeroicFeatController heroicFeat = _controller as HeroicFeatController;
                foreach (Die storedDie in heroicFeat.Storage.Dice)
                {
                    DiceMaster.Dice ddoDie = diceBox.FindDie(storedDie);
                    if (ddoDie != null)
                    {
                        Vector3 localPosition = GetStoredDieLocation(storedDie, diceBox);

                        ddoDie.transform.DOMove(localPosition, GameConstants.DiceMoveDuration);
                    }
                }
            }
        }

        /// <summary>
        /// Only skill activations accept dice, and the activation decides whether a placement is
        /// valid. A null die or no activation gives false.
        /// </summary>
        protected override bool CanUseDie(GameDie die)
        {
            bool canUse = false;

            if (die != null && _activation != null)
            {
                // Activating a Skill
                if (_activation is SkillActivation)
                {
                    SkillActivation skillActivation = _activation as SkillActivation;
                    canUse = skillActivation.IsValidDiePlacement(die.Die);
                }
            }
            return canUse;
        }

        /// <summary>
        /// Locked dice are ignored. A die lifted off this card becomes the possible die again, so
        /// it can be dropped back here. It shrinks to its original scale and leaves the stuck set.
        /// </summary>
        protected override void OnDieDragStart(GameDie die, bool dieIsLocked)
        {
            base.OnDieDragStart(die, dieIsLocked);
            if (!dieIsLocked)
            {
                if (_stuckDice.Contains(die))
                {
                    Debug.Log("OnDieDragStart: die is on skill view", this);
                    _possibleDie = die;
                    die.transform.DOScale(_originalDieScale, GameConstants.DieSnapDuration);
                    if (_stuckDice.Contains(die))
                    {
                        _stuckDice.Remove(die);
                    }

                    EffectsHelper.PlayEffect("RemoveDie");
                }

                if (this._activation is SkillActivation)
                {
                    SkillActivation skillActivation = this._activation as SkillActivation;
                    // If the lifted die was the pending placement, that placement is cleared. If
                    // it had already been paid, it is removed from the payment and the handler is
                    // invoked again.
                    if (skillActivation.DieToPlace == die.Die)
                    {
                        Debug.Log("Calling PlaceDie(null), not proceeding with activation.");
                        skillActivation.PlaceDie(null);
                    }
                    else if ((skillActivation.SkillController.PaymentLocation.Dice.Contains(die.Die)) && (this._activationCompletionHandler != null))
                    {
                        Debug.Log("Removing die and proceeding with skill activation.");
                        skillActivation.RemoveDie(die.Die);
                        this._activationCompletionHandler();
                    }
                }
            }
        }

        /// <summary>
        /// The drop counts only for an unlocked, usable die that matches _possibleDie and only
        /// while an activation handler is stored.
        /// </summary>
        protected override void OnDieDragEnd(GameDie die, bool dieIsLocked)
        {
            base.OnDieDragEnd(die, dieIsLocked);

            if (!dieIsLocked && die != null && CanUseDie(die) && _possibleDie == die)
            {
                if (this._activationCompletionHandler != null)
                {
                    Debug.Log("Die dropped on skill view!", this);
                    _possibleDie = null;

                    die.transform.DOScale(PlacedDieScale, GameConstants.DieSnapDuration);
                    die.StickToControl(this.GetComponent<RectTransform>());
                    _stuckDice.Add(die);

                    EffectsHelper.PlayEffect("PlaceDie");

                    // CanUseDie has already confirmed that _activation is a SkillActivation, so
                    // this cast is not null here.
                    var skillActivation = this._activation as SkillActivation;
                    skillActivation.PlaceDie(die.Die);
                    Debug.Log("Placed die: " + skillActivation.DieToPlace);

                    // If this die would complete a payment whose effect is limited by the peril,
                    // the handler is held back. It then runs from ConfirmActivationClicked after
                    // the warning.
                    if (skillActivation.IsEffectLimitedByPeril() &&
                        skillActivation.WouldDiePlacementFulfillPayment(die.Die))
                    {
                        Debug.Log("Showing warning instead of proceeding with activation.");
                        this.ShowWarningPanel(true);
                    }
                    else
                    {
                        Debug.Log("Proceeding with skill activation.");
                        this._activationCompletionHandler();

                        // Once enough dice are paid, the button is turned back on if the skill can
                        // take more dice, so the player can keep dropping or click to finish. If
                        // it cannot take more, payment is finished immediately.
                        if (skillActivation.HasSufficientDicePayment())
                        {
                            if (skillActivation.CanAcceptMoreDice())
                            {
                                this.Button.interactable = true;
                                SetHighlighted(true);
                            }
                            else
                            {
                                skillActivation.FinishedPayment();
                            }
                        }
                    }


                }
            }
        }

        /// <summary>
        /// For a skill, the slot is a child of the magic cost image or of the active die-cost
        /// layout. A die that is already paid uses its payment index. A new die uses the count,
        /// which is the next free slot. For example, with two dice paid, a new die goes to child 2.
        /// Other controllers use PlacedDieOrigin or this card's own rect.
        /// </summary>
        public Vector3 GetPlacedDieLocation(Die die, DiceBox diceBox)
        {
            RectTransform originTransform = this.PlacedDieOrigin ?? this.GetComponent<RectTransform>();
            if (_controller is SkillController)
            {
                SkillController skillController = _controller as SkillController;

                RectTransform costTransform;
                if (skillController.IsCostMagic)
                {
                    costTransform = MagicCostImage.GetComponent<RectTransform>();
                }
                else
                {
                    costTransform = DieCostParents[skillController.CostAmount.Value - 1].GetComponent<RectTransform>();
                }

                var index = skillController.PaymentLocation.Dice.Count();
                if (skillController.PaymentLocation.Dice.Contains(die))
                {
                    index = skillController.PaymentLocation.Dice.IndexOf(die).Value;
                }
                originTransform = costTransform.GetChild(index).GetComponent<RectTransform>();
            }

            Vector3 location = diceBox.GetDieLocalPosition(originTransform, diceBox.PlacedDieY);
            return location;
        }

        /// <summary>
        /// Tweens every paid die to its slot. This expects the controller to be a SkillController.
        /// </summary>
        public void UpdatePlacedDiceLocations(DiceBox diceBox)
        {
            SkillController skillController = _controller as SkillController;

            foreach (Die die in skillController.PaymentLocation.Dice)
            {
                Vector3 location = GetPlacedDieLocation(die, diceBox);
                DiceMaster.Dice ddoDie = diceBox.FindDie(die);
                ddoDie.transform.DOMove(location, GameConstants.DiceMoveDuration);
            }
        }

        /// <summary>
        /// Shows or hides the used-up indicators and sets the scroll tint.
        /// </summary>
        public void ShowSkillUsed(bool used)
        {
            foreach (GameObject usedUpIndicator in this.UsedUpIndicators)
            {
                usedUpIndicator.SetActive(used);
            }
            this.ScrollImage.color = used ? this.UsedUpColor : this.NotUsedColor;
        }

        /// <summary>
        /// Changes only the tint. It shares ScrollImage.color with ShowSkillUsed, so whichever is
        /// called last decides the colour.
        /// </summary>
        public void ShowSkillAvailable(bool available)
        {
            this.ScrollImage.color = available ? this.NotUsedColor : this.UsedUpColor;
        }

        /// <summary>
        /// Turning on overrideSorting lets this card's canvas use its own sort order while the
        /// convert button is shown, and HideConvertXPButton turns it off again.
        /// </summary>
        public void ShowConvertXPButton(UnityAction<CardController> completionHandler)
        {
            if (this.ConvertXPButton != null)
            {
                SkillController skillController = this.Controller as SkillController;
                this.ConvertXPButton.Configure(skillController.OwnerCardController as EncounterCardController, completionHandler);
                this.ConvertXPButton.gameObject.SetActive(true);
                this.Canvas.overrideSorting = true;
            }
        }

        public void HideConvertXPButton()
        {
            if (this.ConvertXPButton != null)
            {
                this.ConvertXPButton.gameObject.SetActive(false);
                HideFullSize();
                this.Canvas.overrideSorting = false;
            }
        }

        /// <summary>
        /// The full-size copy is scheduled after half a second, but not while a die is being
        /// dragged or while a copy already exists. HideFullSize cancels this pending call.
        /// </summary>
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            if (GameDie.DieBeingDragged == null && _fullSizeCanvas == null)
            {
                Invoke("ShowFullSize", 0.5f);
            }
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            HideFullSize();

            // If the pointer leaves while moving, the confirm button fades out at once. Otherwise
            // it hides after two seconds, unless Clicked cancels that.
            if (eventData.IsPointerMoving())
            {
                ShowConfirm(false);
            }
            else
            {
                Invoke("HideConfirm", 2f);
            }
        }

        public void ShowFullSize()
        {
            if (FullSizePrefab != null && _controller != null)
            {
                StartCoroutine(ShowFullSizeCoroutine());
            }
        }

        /// <summary>
        /// The canvas is created before the one-frame wait. If HideFullSize destroys it during that
        /// frame, the null check below skips building the copy. The canvas scales from a 1024×768
        /// reference resolution using Expand matching.
        /// </summary>
        IEnumerator ShowFullSizeCoroutine()
        {
            if (_fullSizeCanvas == null)
            {
                GameObject go = new GameObject("FullSizeSkillView");
                _fullSizeCanvas = go.AddComponent<Canvas>();
                _fullSizeCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
                CanvasScaler scaler = go.AddComponent<CanvasScaler>();
                scaler.referenceResolution = new Vector2(1024f, 768f);
                scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            }

            // wait for other card to finish animating position
            yield return null;

            if (_fullSizeCanvas != null)
            {
                _fullSizeView = Instantiate<SkillView>(FullSizePrefab, _fullSizeCanvas.transform);
                _fullSizeView.gameObject.SetActive(true);
                _fullSizeView.Configure(_controller);

                // convert our rect from local space to screen space
                RectTransform rt = this.GetComponent<RectTransform>();
                // This reads the Canvas field's worldCamera, so that canvas must have a camera
                // assigned.
                Rect screenRect = Canvas.worldCamera.RectTransformToScreenSpace(rt);

                // point centered above the top edge
                Vector2 starsPoint = screenRect.center + Vector2.up * screenRect.height;

                // take out RectTransform from canvas to allow positioning
                RectTransform cardRT = _fullSizeView.GetComponent<RectTransform>();
                cardRT.anchorMin = Vector3.zero;
                cardRT.anchorMax = Vector3.zero;

                // get world point in full card space
                Vector3 worldPoint;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(
                    cardRT,
                    starsPoint,
                    null,
                    out worldPoint
                );

                // move up by part of the card's height
                worldPoint += Vector3.up * cardRT.rect.height * 0.75f;

                // position card in world
                _fullSizeView.transform.position = worldPoint;

                // stick it on the screen if needed
                cardRT.MoveOnScreen();
            }
        }

        /// <summary>
        /// Safe to call repeatedly. Destroying the canvas also destroys the copy under it, and
        /// cancelling the invoke stops a scheduled show.
        /// </summary>
        public void HideFullSize()
        {
            this.CancelInvoke("ShowFullSize");

            if (_fullSizeCanvas != null)
            {
                Destroy(_fullSizeCanvas.gameObject);
                _fullSizeView = null;
                _fullSizeCanvas = null;
            }
        }

        /// <summary>
        /// The label names the two die types other than the current peril option's type. For
        /// example, Strength gives "{Agility} or {Magic}". The label is rewritten on both show and
        /// hide. Stuck dice are hidden while the panel is shown and shown again when it closes.
        /// </summary>
        private void ShowWarningPanel(bool show)
        {
            if (this.WarningLabel != null && _activation != null)
            {
                if (_activation.GameController.CurrentPerilOptionDieType.HasValue)
                {
                    string dieType = null;
                    switch (_activation.GameController.CurrentPerilOptionDieType.Value)
                    {
                        case DieType.Agility:
                            dieType = "{Magic} or {Strength}";
                            break;
                        case DieType.Magic:
                            dieType = "{Agility} or {Strength}";
                            break;
                        case DieType.Strength:
                            dieType = "{Agility} or {Magic}";
                            break;
                    }
                    this.WarningLabel.text = TextHelper.ReplaceTemplates(string.Format("WARNING:\n{0} will not be gained or rolled.", dieType), null);
                }
            }

            if (this.WarningPanel != null)
            {
                RectTransform rect = this.GetComponent<RectTransform>();
                // Hide any visible skill dice, which are not rotated, so they stand out more
                foreach (GameDie stuckDie in _stuckDice)
                {
                    if (stuckDie.StickyControl == rect)
                    {
                        stuckDie.gameObject.SetActive(!show);
                    }
                }
                this.WarningPanel.SetActive(show);
            }
        }
    }
}
