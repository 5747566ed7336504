/*
 * Wraps an Effect model in a controller that finds the effect's owners (card, boss, floor, potion,
 * skill or hero) and links it into a parent/child chain of effect controllers. The constructor
 * builds that whole chain from the model's nested ChildEffect, and ChildEffectPolicy decides when
 * a child runs after its parent. Subclasses override the DoEffect overloads and the Ask* hooks;
 * the base versions only log or return null. Watching state is kept in two places, the
 * IsWatchingActions property and the GameController watcher list, and StartWatchingActions and
 * StopWatchingActions keep them in step. Conditions decide which game actions trigger the effect,
 * and GetFilteredDice narrows dice to the hero or partner who benefits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class EffectController : BaseController
    {
        public string Identifier => Effect.Identifier;

        public override BaseModel BaseModel
        {
            get
            {
                return Effect;
            }
        }

        protected Effect Effect { get; private set; }

        public string Title => Effect.Title;

        public virtual string Body => Effect.Body;

        public virtual string ShortBody => Effect.ShortBody;

        /// <summary>
        /// Walks the source chain returned by FindSourcesRecursive and takes the first
        /// UsePotionAction found, or null if the chain has none.
        /// </summary>
        public UsePotionAction SourceUsePotionAction => FindSourcesRecursive(this).Where(c => c is UsePotionAction).Select(c => c as UsePotionAction).FirstOrDefault();

        /// <summary>
        /// Cache for OwnerCardController. It is filled only when the owner is a Card, and once
        /// filled it is not looked up again.
        /// </summary>
        private CardController _ownerCardController = null;
        public CardController OwnerCardController
        {
            get
            {
                if (this._ownerCardController == null &&
                    Effect.Owner.IsNotNullAnd(bm => bm is Model.Card))
                {
                    _ownerCardController = this.FindCardController((Card)Effect.Owner);
                }
                return this._ownerCardController;
            }
        }

        /// <summary>
        /// Null unless the owning card exists and is an encounter card.
        /// </summary>
        public EncounterCardController OwnerEncounterCardController => this.OwnerCardController != null && OwnerCardController.IsEncounter ? (EncounterCardController)OwnerCardController : null;

        public BossController OwnerBossController => this.OwnerController != null && OwnerController is BossController ? (BossController)OwnerController : null;

        public DungeonFloorController OwnerDungeonFloorController => this.OwnerController is DungeonFloorController ? (DungeonFloorController)OwnerController : null;

        /// <summary>
        /// Falls back to the dungeon card of the owning boss, so an effect owned by a boss still
        /// finds a dungeon card. It is null when neither applies.
        /// </summary>
        public DungeonCardController OwnerDungeonCardController => this.OwnerController != null && this.OwnerController is DungeonCardController ? (DungeonCardController)this.OwnerController : OwnerBossController?.OwnerDungeonCardController;

        /// <summary>
        /// Each controller has at most one child, so parent and child links form a single chain
        /// rather than a tree.
        /// </summary>
        public EffectController ParentEffectController { get; private set; }
        public EffectController ChildEffectController { get; private set; }
        public bool HasChildEffectController => ChildEffectController != null;

        /// <summary>
        /// Lists this controller first, then every descendant in chain order.
        /// </summary>
        public IEnumerable<EffectController> SelfAndChildEffectControllers
        {
            get
            {
                var effectControllers = new List<EffectController> { this };
                effectControllers.AddRange(this.ChildEffectControllers);
                return effectControllers;
            }
        }

        /// <summary>
        /// Built recursively from the direct child followed by that child's own descendants. For a
        /// chain A to B to C, A returns [B, C], B returns [C] and C returns an empty list.
        /// </summary>
        public IEnumerable<EffectController> ChildEffectControllers
        {
            get
            {
                var childEffectControllers = new List<EffectController>();
                if (this.ChildEffectController != null)
                {
                    childEffectControllers.Add(this.ChildEffectController);
                    childEffectControllers.AddRange(this.ChildEffectController.ChildEffectControllers);
                }
                return childEffectControllers;
            }
        }

        /// <summary>
        /// Looked up again on every access, unlike the cached card and potion owners.
        /// </summary>
        public BaseController OwnerController => Effect.Owner != null ? this.FindBaseController(Effect.Owner) : null;

        /// <summary>
        /// Cache for OwnerPotionController, filled only when the effect has an owner potion.
        /// </summary>
        private PotionController _potionController = null;
        public PotionController OwnerPotionController
        {
            get
            {
                if (this._potionController == null &&
                    Effect.OwnerPotion != null)
                {
                    this._potionController = this.FindPotionController(this.Effect.OwnerPotion);
                }
                return this._potionController;
            }
        }

        public SkillController OwnerSkillController => Effect.OwnerSkill != null ? this.FindSkillController(Effect.OwnerSkill) : null;

        /// <summary>
        /// Order matters here. A child always defers to its parent, so a whole chain reports the
        /// root's hero. After that the checks are a hero owner card, then the owning skill's hero,
        /// then, for potion effects, the beneficiary hero. Otherwise the result is null.
        /// </summary>
        public HeroCardController OwnerHeroCardController
        {
            get
            {
                if (this.ParentEffectController != null)
                {
                    return this.ParentEffectController.OwnerHeroCardController;
                }

                if (this.OwnerCardController.IsNotNullAnd(cc => cc.IsHero))
                {
                    return (HeroCardController)OwnerCardController;
                }

                if (this.OwnerSkillController != null)
                {
                    return OwnerSkillController.OwnerHeroCardController;
                }

                if (OwnerPotionController != null)
                {
                    return this.BeneficiaryHero;
                }

                return null;
            }
        }

        public bool IsWatchingActions
        {
            get
            {
                // Kept in the property store so the flag persists with the controller's state; it
                // defaults to false.
                return GetPropertyBool("IsWatchingActions", false).Value;
            }
            set
            {
                SetPropertyBool("IsWatchingActions", value);
            }
        }

        /// <summary>
        /// The constructor sets this to a function that returns false; subclasses may replace it.
        /// </summary>
        public Func<bool> WatchActionsEvenWhenNotActive { get; protected set; }

        public IEnumerable<Die> EffectDice
        {
            get
            {
                return GetPropertyDice("EffectDice");
            }
            set
            {
                SetPropertyDice("EffectDice", value);
            }
        }

        public int? NumberOfDiceDiscardedByParentEffect { get; set; }

        /// <summary>
        /// When no single hero owns the effect, every hero is a decision maker.
        /// </summary>
        public IEnumerable<HeroCardController> DecisionMakers => this.OwnerHeroCardController != null ? this.OwnerHeroCardController.ToEnumerable() : this.HeroCardControllers;

        public ChildEffectPolicy ChildEffectPolicy => Effect.ChildEffectPolicy;

        public bool IsPassive => this.Effect.EffectDefinition.IsPassive;

        public IEnumerable<Condition> Conditions { get; private set; }

        public Beneficiary? Beneficiary { get; protected set; }

        /// <summary>
        /// Kept in the property store. Outside code sets it through SetBeneficiaryHero, which also
        /// pushes the hero down the child chain.
        /// </summary>
        public HeroCardController BeneficiaryHero
        {
            get
            {
                return this.GetPropertyHeroCardController("BeneficiaryHero");
            }
            protected set
            {
                this.SetPropertyCard("BeneficiaryHero", value);
            }
        }

        public virtual HeroCardController AutomaticBeneficiaryHero => null;

        /// <summary>
        /// Starts as an empty list and is only replaced as a whole by SetPaymentDice.
        /// </summary>
        public IEnumerable<DieCombo> PaymentDice { get; private set; }
        /// <summary>
        /// Means the same as HasChildEffectController.
        /// </summary>
        public bool IsParentEffectController => this.ChildEffectController != null;
        public bool IsChildEffectController => this.ParentEffectController != null;

        public GameAction SourceGameAction { get; protected set; }

        public virtual bool IsEffectLimitedByFloor => false;

        private EffectPriority _effectPriority;
        /// <summary>
        /// Creating the child controller builds the rest of the chain too, because the child's
        /// constructor does the same for its own ChildEffect. Each child then gets its parent link.
        /// The priority is copied once here, so a later change to the model's priority has no
        /// effect unless a subclass overrides EffectPriority.
        /// </summary>
        public EffectController(GameController gameController, Effect effect, IEnumerable<Condition> conditions = null) : base(gameController)
        {
            this.Effect = effect;

            if (effect.ChildEffect != null)
            {
                this.ChildEffectController = this.CreateEffectController(effect.ChildEffect);
                this.ChildEffectController.SetParentEffectController(this);
            }

            this.WatchActionsEvenWhenNotActive = () => false;
            this.Conditions = conditions;
            this.PaymentDice = new List<DieCombo>();
            this._effectPriority = this.Effect.EffectPriority;
        }

        public virtual EffectPriority EffectPriority => this._effectPriority;

        public virtual bool RequiresBeneficiaryHero => true;

        public virtual bool DoChildEffectImmediatelyAfterActivations => true;

        public virtual void StartGame()
        {
            // ShouldStartWatchingActions may already have registered this controller itself, in
            // which case it returns false and no second registration happens here.
            if (ShouldStartWatchingActions())
            {
                StartWatchingActions();
            }
        }

        /// <summary>
        /// Returns true only when this controller is not registered yet but its stored
        /// IsWatchingActions flag is already set, and leaves the registration to the caller. When
        /// unregistered and owned by an encounter card, a dungeon floor or a boss, it registers
        /// itself right away and returns false. An already registered controller gets false.
        /// </summary>
        public bool ShouldStartWatchingActions()
        {
            if (!this.GameController.ActiveGameActionWatchers.Contains(this))
            {
                if (this.IsWatchingActions)
                {
                    return true;
                }

                if (this.OwnerEncounterCardController != null)
                {
                    this.StartWatchingActions();
                }
                else if (this.OwnerDungeonFloorController != null)
                {
                    this.StartWatchingActions();
                }
                else if (this.OwnerBossController != null)
                {
                    this.StartWatchingActions();
                }
            }
            return false;
        }

        public void StartWatchingActions()
        {
            // Sets the flag before registering, which keeps ShouldStartWatchingActions from
            // treating the controller as unregistered-but-flagged later.
            this.IsWatchingActions = true;
            this.GameController.AddGameActionWatcher(this);
        }

        protected void StopWatchingActions()
        {
            // Passive effects ignore this call and keep watching.
            if (!this.IsPassive)
            {
                this.IsWatchingActions = false;
                this.GameController.RemoveGameActionWatcher(this);
            }
        }

        protected void AddToAskList(AskType askType)
        {
            this.GameController.AddToAskList(askType, this);
        }

        /// <summary>
        /// This is called to see if a card can be activated or playes in the current context.
        /// </summary>
        public virtual bool CanBeActivatedNow()
        {
            // Both an active battle and the UseSkillsPlaceDice state are required.
            if (this.IsCurrentBattleActive() && this.IsCurrentState(StateType.UseSkillsPlaceDice))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// If an effect can be disabled, return false if it is disabled in the current context.
        /// </summary>
        /// <returns>True if not cancelled.</returns>
        public virtual bool CanBeEnabledNow()
        {
            return true;
        }

        public virtual bool CanHealDamage()
        {
            return true;
        }

        /// <summary>
        /// Do anything before the action is handled
        /// </summary>
        public virtual void BeforeAction(GameAction action)
        {
        }

        /// <summary>
        /// Encapsulated method for calling DoEffect
        /// </summary>
        public void BaseDoEffect()
        {
            DoEffect();
            // The child runs only after the parent's own DoEffect, and only when the policy allows
            // it.
            this.DoChildEffectIfApplicable();
        }

        /// <summary>
        /// Handles details for calling child effect above and beyond simply calling DoEffect.
        /// </summary>
        protected void DoChildEffectIfApplicable()
        {
            // The child runs when the parent has no pending activations, unless the policy is
            // ParentCallsChild, in which case the parent's subclass starts the child itself. With
            // ParentAndChild the child runs even while activations are still pending.
            if ((this.ShouldConsiderEffectResolved() && this.ChildEffectPolicy != ChildEffectPolicy.ParentCallsChild) || 
                ChildEffectPolicy == ChildEffectPolicy.ParentAndChild)
            {
                DoChildEffect();
            }
        }

        /// <summary>
        /// This encapsulates the DoEffect(FlowInfo) call.
        /// </summary>
        public void BaseDoEffect(FlowInfo flowInfo)
        {
            // Flow info aimed at this effect runs this effect and then its child. Flow info aimed
            // elsewhere is passed on toward the child.
            if (flowInfo.Source == this.Effect)
            {
                this.DoEffect(flowInfo);
                this.DoChildEffect();
            }
            else
            {
                this.DoChildEffect(flowInfo);
            }
        }

        /// <summary>
        /// This encapsulates the DoEffect(int) call.
        /// </summary>
        public void BaseDoEffect(int choiceIndex)
        {
            // Unlike the other BaseDoEffect overloads, this one does not start the child effect.
            this.DoEffect(choiceIndex);
        }

        /// <summary>
        /// True when this effect controller has no pending activations.
        /// </summary>
        private bool ShouldConsiderEffectResolved()
        {
            // Any pending activation for this controller keeps the effect counted as unresolved,
            // which holds back the child effect.
            return !this.HasActivations(this);
        }

        /// <summary>
        /// This is where the effect takes place.
        /// </summary>
        public virtual void DoEffect()
        {
            Log.Warning("DoEffect() called but not implemented.");
        }

        public virtual void DoEffect(int choiceIndex)
        {
            // By default the choice index is ignored.
            DoEffect();
        }

        public void DoChildEffect(FlowInfo flowInfo = null)
        {
            // Does nothing when there is no child, or when the ParentOrChild policy means only one
            // of the pair should run. The flow info may be null.
            if (this.ChildEffectController != null && this.ChildEffectPolicy != ChildEffectPolicy.ParentOrChild)
            {
                this.DoEffect(this.ChildEffectController, flowInfo);
            }
        }

        public void DoChildEffect(int choiceIndex)
        {
            if (this.ChildEffectController != null && this.ChildEffectPolicy != ChildEffectPolicy.ParentOrChild)
            {
                this.DoEffect(this.ChildEffectController, choiceIndex);
            }
        }

        public virtual void DoEffect(FlowInfo flowInfo)
        {
            Log.Debug(this.Identifier + "'s DoEffect(FlowInfo) was called but not implemented. This is not be a bug if the effect has nothing more to do.");
        }

        public virtual void AfterAction(GameAction action)
        {
        }

        public virtual void AfterActivationProceeds(Activation activation)
        {
        }

        public void SetParentEffectController(EffectController effect)
        {
            this.ParentEffectController = effect;
        }

        public virtual string ToOutputString()
        {
            return this.Body;
        }

        /// <summary>
        /// With no conditions, every action qualifies. Otherwise the conditions are combined with
        /// OR: the first match returns true and later conditions are not checked. Each checked
        /// condition may update the ref count. A non-null empty list returns false.
        /// </summary>
        public bool DoesGameActionMeetCondition(GameAction action, ActionTiming timing, ref int? numberOfTimesConditionIsMet)
        {
            if (Conditions != null)
            {
                foreach (var condition in Conditions)
                {
                    if (condition.DoesGameActionMeetCondition(action, timing, ref numberOfTimesConditionIsMet, this.OwnerHeroCardController))
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// If every condition is inverse, all of them must be met (AND); otherwise any one is
        /// enough (OR). Null conditions give true, and so does an empty list, because All over an
        /// empty list is true.
        /// </summary>
        public bool IsConditionMet()
        {
            bool result = true;
            if (Conditions != null)
            {
                if (Conditions.All(c => c.InverseCondition))
                {
                    result = Conditions.All(c => c.IsConditionMet());
                }
                else
                {
                    result = Conditions.Any(c => c.IsConditionMet());
                }
            }
            return result;
        }

        public bool DoConditionsHaveConditionType(ConditionType conditionType)
        {
            return Conditions != null && Conditions.Any(c => c.ConditionType == conditionType);
        }

        public bool DoesHavePassiveCondition()
        {
            if (Conditions != null)
            {
                return Conditions.Any(c => c.IsPassive());
            }
            return false;
        }

        /// <summary>
        /// First keeps only dice matching a die combo, if any combos are given. The hero is chosen
        /// in this order: the explicit argument, then BeneficiaryHero, then the owning hero. With
        /// one hero, or a Self beneficiary, only that hero's dice are kept. With two heroes,
        /// Partner keeps the partner's dice and SelfAndPartner keeps both heroes' dice. Any other
        /// case leaves the dice unfiltered by owner, and with no hero only the combo filter
        /// applies.
        /// </summary>
        protected IEnumerable<Die> GetFilteredDice(IEnumerable<Die> dice, IEnumerable<DieCombo> dieCombos, Beneficiary beneficiary, HeroCardController beneficiaryHeroCardController)
        {
            if (dieCombos != null && dieCombos.Count() > 0)
            {
                dice = dice.Where(d => dieCombos.Any(dc => dc.DoesMatchDie(d)));
            }

            HeroCardController hero = this.OwnerHeroCardController;
            if (beneficiaryHeroCardController != null)
            {
                hero = beneficiaryHeroCardController;
            }
            else if (BeneficiaryHero != null)
            {
                hero = this.BeneficiaryHero;                
            }

            if (hero != null)
            {
                var selfDice = dice.Where(d => hero.IsDieOwner(d));
                if (this.NumberOfHeroes == 1 || beneficiary == Engine.Beneficiary.Self)
                {
                    dice = selfDice;
                }

                if(this.NumberOfHeroes == 2)
                {
                    var partner = this.FindPartner(hero);
                    // This is only used for the Partner and SelfAndPartner branches, so the
                    // earlier Self filtering does not affect those results.
                    var partnerDice = dice.Where(d => partner.IsDieOwner(d));
                    if (beneficiary == Engine.Beneficiary.Partner)
                    {
                        dice = partnerDice;
                    }
                    else if (beneficiary == Engine.Beneficiary.SelfAndPartner)
                    {
                        dice = selfDice.Union(partnerDice);
                    }
                }
            }
            return dice;
        }

        public virtual bool IsEffectLimitedByPeril()
        {
            return false;
        }

        public virtual bool IsEffectLimitedByAvailableDice(Activation activation, int? choiceIndex = null)
        {
            return false;
        }

        /// <summary>
        /// Recurses down the chain so the whole chain shares the same beneficiary hero.
        /// </summary>
        public void SetBeneficiaryHero(HeroCardController hero)
        {
            this.BeneficiaryHero = hero;
            if (this.ChildEffectController != null)
            {
                this.ChildEffectController.SetBeneficiaryHero(hero);
            }
        }

        public void AddToSpecialSkillActivationList()
        {
            // Only skill-owned effects get queued; any other owner just logs a warning.
            if (this.OwnerSkillController != null)
            {
                this.GameController.AddToSpecialSkillActivationList(this.OwnerSkillController);
            }
            else
            {
                Log.Warning("AddToSpecialSkillActivationList() was called by the owner of the effect is not a skill.");
            }
        }

        public void SetPaymentDice(IEnumerable<Model.DieCombo> paymentDice)
        {
            this.PaymentDice = paymentDice;
        }

        /// <summary>
        /// Walks down the chain comparing by reference, and returns false when given this
        /// controller itself.
        /// </summary>
        public bool HasChildEffectControllerRecursive(EffectController effectController)
        {
            if (this.ChildEffectController != null)
            {
                if (this.ChildEffectController == effectController)
                {
                    return true;
                }
                return this.ChildEffectController.HasChildEffectControllerRecursive(effectController);
            }
            return false;
        }

        /// <summary>
        /// Walks up the chain in the same way as HasChildEffectControllerRecursive.
        /// </summary>
        public bool HasParentEffectControllerRecursive(EffectController effectController)
        {
            if (this.ParentEffectController != null)
            {
                if (this.ParentEffectController == effectController)
                {
                    return true;
                }
                return this.ParentEffectController.HasParentEffectControllerRecursive(effectController);
            }
            return false;
        }

        /// <summary>
        /// Make final adjustments before the consequences of the action are suffered.
        /// </summary>
        public virtual void AskForFinalSufferConsequenceAdjustments(SufferConsequencesAction action, Action response)
        {
        }

        /// <summary>
        /// Answers for additional reroll chances in a die gathering effect.
        /// </summary>
        public virtual int? AskForGatherDiceAmount(HeroCardController heroGatheringDice, DieType dieTypeBeingGathered)
        {
            return null;
        }

        /// <summary>
        /// If the poison is resisted or impaired, do you remove the token?
        /// </summary>
        public virtual bool? AskIfPoisonTokenIsRemovedWhenResistingPoison(bool wasSuccessful)
        {
            return null;
        }

        /// <summary>
        /// Can the activation happen now?
        /// </summary>
        public virtual bool? AskIfActivationCanBeActivatedOrEnabled(Activation activation)
        {
            return null;
        }

        /// <summary>
        /// Does the amount of healing change?
        /// </summary>
        /// <returns>Use null as a non-vote.</returns>
        public virtual int? AskForAmountOfDamageHealed()
        {
            return null;
        }

        /// <summary>
        /// Queries if a specific die can be placed in a specific challenge box.
        /// </summary>
        public virtual bool? AskIfDieCanBePlacedInChallengeBox(Die die, ChallengeBoxController box)
        {
            return null;
        }

        /// <summary>
        /// Should the hero be allowed to break this items or skill limit?
        /// </summary>
        public virtual bool? AskIfHeroMayBreakItemOrSkillLimit(HeroCardController hero)
        {
            return null;
        }

        /// <summary>
        /// Like the other Ask* hooks, the base version returns null so the effect gives no answer;
        /// subclasses override the hooks they care about.
        /// </summary>
        public virtual bool? AskIfChallengeBoxIsArmor(ChallengeBoxController box)
        {
            return null;
        }

        public virtual bool? AskIfHeroCanEverUseSkill(HeroCardController hero, SkillController skill)
        {
            return null;
        }

        public virtual bool? AskIfHeroesMustSplitDamageEqually()
        {
            return null;
        }

        public virtual int? AskForHeroicDieConversionRate()
        {
            return null;
        }

        /// <summary>
        /// The time, damage and poison hooks all get the current and original incoming amounts, and
        /// an override may set isAssumption.
        /// </summary>
        public virtual int? AskForAmountOfTimeAdjustments(int amountOfIncomingDamage, int amountOfIncomingTime, int amountOfIncomingPoison, int originalIncomingDamage, int originalIncomingTime, int originalIncomingPoison, ref bool isAssumption)
        {
            return null;
        }

        public virtual int? AskForAmountOfDamageAdjustments(int amountOfIncomingDamage, int amountOfIncomingTime, int amountOfIncomingPoison, int originalIncomingDamage, int originalIncomingTime, int originalIncomingPoison, ref bool isAssumption)
        {
            return null;
        }

        public virtual int? AskForAmountOfPoisonAdjustments(int amountOfIncomingDamage, int amountOfIncomingTime, int amountOfIncomingPoison, int originalIncomingDamage, int originalIncomingTime, int originalIncomingPoison, ref bool isAssumption)
        {
            return null;
        }

        public virtual int? AskForAmountOfSkullAdjustments(int amountOfIncomingSkulls)
        {
            return null;
        }

        public virtual int? AskForChallengeBoxDiceCapacity(ChallengeBoxController box)
        {
            return null;
        }

        public virtual bool? AskIfEncounterCardCanBeLooted(EncounterCardController card)
        {
            return null;
        }

        /// <summary>
        /// Probes the damage hook with 1 incoming damage and no time or poison. A negative answer,
        /// such as -1, counts as preventing damage. An answer of 0, a positive answer or null does
        /// not. The isAssumption flag is ignored.
        /// </summary>
        public bool AskIfEffectPreventsDamage()
        {
            bool isAssumption = false;
            var answer = this.AskForAmountOfDamageAdjustments(1, 0, 0, 
                                                              1, 0, 0, ref isAssumption);
            if (answer.HasValue && answer.Value < 0)
            {
                return true;
            }
            return false;
        }

        public virtual int? AskForMaximumNumberOfDoors()
        {
            return null;
        }

        public virtual bool? AskIfDiceCanBeRerolled()
        {
            return null;
        }

        public virtual bool? AskIfDieValuesCanBeIncreased()
        {
            return null;
        }

        public virtual int? AskForChallengeBoxValueAdjustments(ChallengeBoxController box)
        {
            return null;
        }

        /// <summary>
        /// Counts the owning hero's dice in the dice pool and subtracts the skill's cost. For
        /// example, 5 pool dice and a cost of 2 give 3, while 1 die and a cost of 2 give -1. It
        /// returns null unless the beneficiary is Self and an owning hero and a costed owning skill
        /// both exist.
        /// </summary>
        protected int? GetNumberOfDiceRemainingAfterPayingForSkill(Beneficiary beneficiary)
        {
            if (beneficiary == Engine.Beneficiary.Self &&
                this.OwnerHeroCardController != null &&
                OwnerSkillController != null &&
                OwnerSkillController.CostAmount.HasValue)
            {
                var poolDice = this.FindDice(d => d.OwnerHeroCard == this.OwnerHeroCardController.BaseModel && d.OwnerLocation.IsDicePool);
                var count = poolDice.Count();

                return count - this.OwnerSkillController.CostAmount.Value;

            }
            return null;
        }

        public virtual void AfterRollDiceAction(RollDiceAction action)
        {
        }
    }
}
