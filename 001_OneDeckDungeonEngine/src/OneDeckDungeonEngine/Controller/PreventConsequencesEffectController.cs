/*
 * Changes the wounds, time and poison a hero is about to suffer by answering the engine's
 * adjustment queries with negative or converted amounts. The constructor registers, through
 * AddToAskList, only the queries its configured options can answer. Once DoEffect starts watching,
 * BeforeAction applies the answers to a SufferConsequencesAction or reduces a peril time payment.
 * AfterAction stops watching when that consequences action completes. With IsChoice set and both
 * wounds and poison incoming, the per-kind answers are marked as assumptions and not applied; the
 * final adjustment step asks the hero to pick one of the two.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller {
    public class PreventConsequencesEffectController : EffectController {
        /// <summary>
        /// A null amount or flag means this effect leaves that kind of consequence alone.
        /// </summary>
        public bool? HalfWounds { get; private set; }
        public int? AmountOfWounds { get; private set; }
        public int? AmountOfTime { get; private set; }
        public int? AmountOfPoison { get; private set; }
        public bool ExclusiveDamagePrevention { get; private set; } // Whether or not the Hero controlling this effect can use any other damage-preventing skills
        /// <summary>
        /// When set, wound and time adjustments apply only when the incoming wounds equal exactly
        /// this number.
        /// </summary>
        public int? IfAmountOfWounds { get; private set; }
        public bool TimeInsteadOfWounds { get; private set; } // Treat all wounds as if they were replaced with time.
        public bool CanUseOnPerilCost { get; private set; } // If this effect can be used on a Peril cost that expects time to be expended.
        public bool IsChoice { get; private set; } // If this effect is a choice of prevent wounds or poison

        public override string ShortBody {
            get {
                // Shows the child effect's text only while this effect's condition is unmet and a
                // child exists.
                if (IsConditionMet() || ChildEffectController == null) {
                    return base.ShortBody;
                } else {
                    return ChildEffectController.ShortBody;
                }
            }
        }

        public override bool CanBeActivatedNow() {
            // While a peril option is being chosen, activation depends on whether a
            // PerilOptionsActivation is active, not on the base rule.
            if (CanUseOnPerilCost && IsCurrentState(StateType.ChoosePerilOption)) {
                return IsActivated<PerilOptionsActivation>();
            } else {
                return base.CanBeActivatedNow();
            }
        }

        public bool AdjustPerilPayment {
            get {
                // Kept as a named property and read as false until first set.
                return GetPropertyBool("AdjustPerilPayment", false).Value;
            }
            set {
                SetPropertyBool("AdjustPerilPayment", value);
            }
        }

        public override EffectPriority EffectPriority {
            get {
                // Halving runs at low priority, exact-count triggers at high, and all other
                // configurations at highest.
                if (HalfWounds.HasValueWhere(b => b)) {
                    return EffectPriority.Low;
                } else if (IfAmountOfWounds != null) {
                    return EffectPriority.High;
                } else {
                    return EffectPriority.Highest;
                }
            }
        }

        public PreventConsequencesEffectController(GameController gameController, Effect effect, int? amountOfWounds, int? amountOfTime, int? amountOfPoison, bool? halfWounds, IEnumerable<Condition> conditions, bool exclusiveDamagePrevention, int? ifAmountOfWounds, bool timeInsteadOfWounds, bool? canUseOnPerilCost, bool isChoice) : base(gameController, effect, conditions) {
            this.HalfWounds = halfWounds;
            this.AmountOfWounds = amountOfWounds;
            this.AmountOfTime = amountOfTime;
            this.AmountOfPoison = amountOfPoison;
            this.ExclusiveDamagePrevention = exclusiveDamagePrevention;
            this.IfAmountOfWounds = ifAmountOfWounds;
            this.TimeInsteadOfWounds = timeInsteadOfWounds;
            this.IsChoice = isChoice;
            // Registers only the queries this configuration can answer.
            if (ExclusiveDamagePrevention) {
                AddToAskList(AskType.HeroCanEverUseSkill);
            }

            if (HalfWounds != null || AmountOfWounds != null || TimeInsteadOfWounds) {
                AddToAskList(AskType.AmountOfDamageAdjustments);
            }

            if (AmountOfTime != null || TimeInsteadOfWounds) {
                AddToAskList(AskType.AmountOfTimeAdjustments);
                // Assigned only when the effect touches time; otherwise it keeps the bool default
                // of false.
                if (canUseOnPerilCost != null) {
                    CanUseOnPerilCost = canUseOnPerilCost.Value;
                } else {// default
                    CanUseOnPerilCost = false;
                }
            }

            if (AmountOfPoison != null) {
                AddToAskList(AskType.AmountOfPoisonAdjustments);
            }

            if (IsChoice) {
                AddToAskList(AskType.FinalSufferConsequenceAdjustments);
            }
        }

        public override void StartGame() {
            // Only peril-cost effects are added to the special skill activation list, and this
            // happens before the base start logic runs.
            if (CanUseOnPerilCost) {
                AddToSpecialSkillActivationList();
            }

            base.StartGame();
        }

        public override void DoEffect() {
            StartWatchingActions();

            // Activated during a peril choice, the effect sets the payment flag, which makes the
            // time query answer null until the flag is cleared.
            if (CanUseOnPerilCost && IsCurrentState(StateType.ChoosePerilOption)) {
                AdjustPerilPayment = true;
            }
        }

        public override void BeforeAction(GameAction action) {
            if (IsConditionMet()) {
                // Applies only when there is no owning skill, the skill is passive, or the skill
                // has been used this turn or round.
                if ((OwnerSkillController == null || OwnerSkillController.IsPassive)
                    || HasSkillBeenUsedThisTurnOrRound(OwnerSkillController)) {


                    if (IsSufferConsequencesAction(action)) {
                        SufferConsequencesAction sufferConsequencesAction = action as SufferConsequencesAction;

                        bool isAssumption = false;
                        // All three queries go through this controller's own overrides and pass
                        // the action's current values as both the incoming and the original
                        // amounts; a null answer counts as 0. For example, 4 incoming wounds with
                        // HalfWounds true give wounds = -2.
                        int wounds = AskForAmountOfDamageAdjustments(sufferConsequencesAction.WoundConsequences, sufferConsequencesAction.TimeConsequences, sufferConsequencesAction.PoisonConsequences, sufferConsequencesAction.WoundConsequences, sufferConsequencesAction.TimeConsequences, sufferConsequencesAction.PoisonConsequences, ref isAssumption) ?? 0;
                        int time = AskForAmountOfTimeAdjustments(sufferConsequencesAction.WoundConsequences, sufferConsequencesAction.TimeConsequences, sufferConsequencesAction.PoisonConsequences, sufferConsequencesAction.WoundConsequences, sufferConsequencesAction.TimeConsequences, sufferConsequencesAction.PoisonConsequences, ref isAssumption) ?? 0;
                        int poison = AskForAmountOfPoisonAdjustments(sufferConsequencesAction.WoundConsequences, sufferConsequencesAction.TimeConsequences, sufferConsequencesAction.PoisonConsequences, sufferConsequencesAction.WoundConsequences, sufferConsequencesAction.TimeConsequences, sufferConsequencesAction.PoisonConsequences, ref isAssumption) ?? 0;
                        // If a choice query marked its result as an assumption, nothing is applied
                        // here, and AskForFinalSufferConsequenceAdjustments settles it instead.
                        if (!isAssumption && (wounds != 0 || time != 0 || poison != 0)) {
                            AdjustSufferConsequencesValues(sufferConsequencesAction, wounds, time, poison);
                        }
                    } else if (CanUseOnPerilCost) {
                        // Only time spent as a peril payment is reduced, by AmountOfTime, after
                        // which the payment flag is set.
                        if (IsSpendTimeAction(action, a => a.SpendTimeReason == SpendTimeReason.PerilPayment)) {
                            SpendTimeAction spendTimeAction = action as SpendTimeAction;
                            PreventSpendingTime(spendTimeAction, AmountOfTime.Value);
                            AdjustPerilPayment = true;
                        }
                    }
                }
            }

            // Runs whether or not the condition is met: any wound prevention for the owning hero
            // that comes from another source is cancelled.
            if (ExclusiveDamagePrevention) {
                if (IsPreventWoundsAction(action, a => a.Source != this && a.TakeDamageAction.HeroTakingDamage == OwnerHeroCardController)) {
                    CancelAction(action);
                }
            }
        }

        public override void AfterAction(GameAction action) {
            // Watching that began in DoEffect ends after the first consequences action, and the
            // peril flag is cleared along with it.
            if (IsSufferConsequencesAction(action)) {
                StopWatchingActions();
                AdjustPerilPayment = false;
            }
        }

        public override bool? AskIfHeroCanEverUseSkill(HeroCardController hero, SkillController skill) {
            if (ExclusiveDamagePrevention) {
                // Rules out any skill whose effect prevents damage; otherwise returns null and
                // gives no answer.
                if (skill.EffectController.AskIfEffectPreventsDamage()) {
                    return false;
                }
            }
            return null;
        }

        public override int? AskForAmountOfTimeAdjustments(int amountOfIncomingDamage, int amountOfIncomingTime, int amountOfIncomingPoison, int originalIncomingDamage, int originalIncomingTime, int originalIncomingPoison, ref bool isAssumption) {
            if (IsConditionMet()) {
                if (!AdjustPerilPayment) {
                    // Turning wounds into time returns the incoming wounds as added time. For
                    // example, 3 wounds add 3 time, while the damage query removes those same 3
                    // wounds.
                    if (TimeInsteadOfWounds) {
                        bool shouldAdjustTimeDamage = true;
                        if (IfAmountOfWounds != null) {
                            if (amountOfIncomingDamage != IfAmountOfWounds.Value) {
                                shouldAdjustTimeDamage = false;
                            }
                        }
                        if (shouldAdjustTimeDamage) {
                            return amountOfIncomingDamage;
                        }
                    } else if (AmountOfTime != null) {
                        // Caps the reduction at the larger of the original and current time. For
                        // example, original 3, current 1 and AmountOfTime 2 give -2.
                        int amount = Math.Max(originalIncomingTime, amountOfIncomingTime);
                        return -Math.Min(amount, AmountOfTime.Value);
                    }
                }
            }
            return null;
        }

        public override int? AskForAmountOfPoisonAdjustments(int amountOfIncomingDamage, int amountOfIncomingTime, int amountOfIncomingPoison, int originalIncomingDamage, int originalIncomingTime, int originalIncomingPoison, ref bool isAssumption) {
            int? amount = null;
            if (IsConditionMet()) {
                if (AmountOfPoison != null) {
                    // A flat reduction that is not capped here by the incoming poison.
                    amount = -AmountOfPoison.Value;
                }
            }
            // For a wounds-or-poison choice, the poison answer is withdrawn whenever wounds are
            // incoming, and the result is marked as an assumption when poison is incoming too.
            if (amount != null && IsChoice && AmountOfWounds.HasValueGreaterThan(0)) {
                if (amountOfIncomingPoison > 0 && amountOfIncomingDamage > 0) {
                    isAssumption = true;
                }
                if (amountOfIncomingDamage > 0) {
                    amount = null;
                }
            }
            return amount;
        }

        public override int? AskForAmountOfDamageAdjustments(int amountOfIncomingDamage, int amountOfIncomingTime, int amountOfIncomingPoison, int originalIncomingDamage, int originalIncomingTime, int originalIncomingPoison, ref bool isAssumption) {
            int? amount = null;
            if (IsConditionMet()) {
                if (TimeInsteadOfWounds || AmountOfWounds != null || HalfWounds != null) {
                    bool shouldAdjust = true;
                    if (IfAmountOfWounds != null) {
                        if (amountOfIncomingDamage != IfAmountOfWounds.Value) {
                            shouldAdjust = false;
                        }
                    }
                    if (shouldAdjust) {
                        if (HalfWounds.HasValue && HalfWounds.Value) {
                            // Integer division rounds down, so 5 wounds prevent 2. Halving takes
                            // precedence over a flat amount and over conversion to time.
                            amount = -Math.Max(0, amountOfIncomingDamage / 2);
                        } else if (AmountOfWounds != null) {
                            // The flat amount is not capped here by the incoming damage.
                            amount = -Math.Max(0, AmountOfWounds.Value);
                        } else if (TimeInsteadOfWounds) {
                            amount = -Math.Max(0, amountOfIncomingDamage);
                        }
                    }
                }
            }
            // In a choice with poison incoming, the wound answer is dropped when no wounds come
            // in; otherwise it is kept but marked as an assumption.
            if (amount != null && IsChoice && AmountOfPoison != null && amountOfIncomingPoison > 0) {
                if (amountOfIncomingDamage <= 0) {
                    amount = null;
                } else {
                    isAssumption = true;
                }
            }

            return amount;
        }

        public override void AfterActivationProceeds(Activation activation) {
            if (activation is PerilOptionsActivation) {
                PerilOptionsActivation perilActivation = activation as PerilOptionsActivation;
                if (perilActivation.SelectedPerilOptionIndex != null) {
                    // Clears the payment flag when the chosen peril option costs no time, so the
                    // time query answers normally again.
                    if (perilActivation.SelectedPerilOptionIndex < perilActivation.PerilOptionChoices.Count()) {
                        PerilOptionController perilOption = perilActivation.PerilOptionChoices.ElementAt(perilActivation.SelectedPerilOptionIndex.Value);
                        if (perilOption.CostTime == null || perilOption.CostTime < 1) {
                            AdjustPerilPayment = false;
                        }
                    }
                }
            }
        }

        public override void AskForFinalSufferConsequenceAdjustments(SufferConsequencesAction action, Action response) {
            if (IsWatchingActions && IsChoice) {
                // Prompts only when both wounds and poison were suffered. The owning hero picks
                // which one to reduce, and response runs after that selection. In every other
                // case, response runs right away.
                if (action.WoundConsequences > 0 && action.PoisonConsequences > 0) {
                    List<EffectChoice> choices = new List<EffectChoice>();
                    choices.Add(new EffectChoice("{PreventHealth}", () => { AdjustSufferConsequencesValues(action, AmountOfWounds != null ? (int?)-AmountOfWounds.Value : null, null, null); }, 0));
                    choices.Add(new EffectChoice("{PreventPoison}", () => { AdjustSufferConsequencesValues(action, null, null, AmountOfPoison != null ? (int?)-AmountOfPoison.Value : null); }, 1));
                    ActivateSelectEffect(this, choices, OwnerHeroCardController.ToEnumerable(), (SelectEffectActivation a) => { if (response != null) { response(); } });
                    return;
                }
            }
            if (response != null) {
                response();
            }
        }

        public override string ToString() {
            return string.Format("[PreventConsequencesEffectController: HalfWounds={0}, AmountOfWounds={1}, AmountOfTime={2}, ExclusiveDamagePrevention={3}, IfAmountOfWounds={4}, TimeInsteadOfWounds={5}, CanUseOnPerilCost={6}, ShortBody={7}, AdjustPerilPayment={8}]", HalfWounds, AmountOfWounds, AmountOfTime, ExclusiveDamagePrevention, IfAmountOfWounds, TimeInsteadOfWounds, CanUseOnPerilCost, ShortBody, AdjustPerilPayment);
        }
    }
}
