/*
 * Drives the use of a skill that may need dice as payment. The view proposes one die move at a
 * time through PlaceDie or RemoveDie, each checked and stored. DoActivation then moves that die
 * between its owner's pool and the skill's payment location. Free skills start out paid and are
 * used as soon as DoActivation runs. Other skills wait until the view calls FinishedPayment with
 * enough dice. Using the skill records each payment die's type and value, returns the dice to the
 * general supply and passes the record to the skill.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SkillActivation : Activation
    {
        public SkillController SkillController { get; private set; }

        /// <summary>
        /// A live view of whatever dice currently sit in the skill's payment location.
        /// </summary>
        public IEnumerable<Die> DiceUsedForPayment
        {
            get
            {
                return SkillController.PaymentLocation.Dice;
            }
        }

        /// <summary>
        /// DieToPlace and DieToRemove are pending moves that exclude each other. Setting one clears
        /// the other, and DoActivation clears whichever move it performs.
        /// </summary>
        public Die DieToPlace { get; private set; }

        public Die DieToRemove { get; private set; }

        /// <summary>
        /// True from construction for free skills. UseSkill sets it for paid skills.
        /// </summary>
        public bool HasBeenPaidFor { get; private set; }

        /// <summary>
        /// Paid skills finish only when the view calls FinishedPayment.
        /// </summary>
        public bool DoesRequireViewToFinishPayment { get { return !SkillController.IsFree; } }

        public SkillActivation(GameController gameController, BaseController source, IEnumerable<HeroCardController> decisionMakers, SkillController skill)
            : base(gameController, source, decisionMakers)
        {
            SkillController = skill;
            HasBeenPaidFor = skill.IsFree;
            IsEnabled = ShouldBeEnabledNow();
        }

        public override bool ShouldBeEnabledNow(Func<object, bool> criteria = null)
        {
            if (criteria == null)
            {
                criteria = (o) => true;
            }

            // The base check gets a filter that rejects the GameController and otherwise applies
            // the caller's criteria. The skill controller must also allow the activation.
            return SkillController != null && base.ShouldBeEnabledNow((o) => o != GameController && criteria(o)) && SkillController.CanBeEnabledNow();
        }

        public void PlaceDie(Die die)
        {
            if (die != null)
            {
                // An invalid die is logged and ignored, which leaves any earlier pending move in
                // place.
                if (IsValidDiePlacement(die))
                {
                    DieToPlace = die;
                    DieToRemove = null;
                }
                else
                {
                    Log.Warning("View called SkillActivation.PlaceDie() with an invalid die for placement: " + die.ToFriendlyString());
                }
            }
            else
            {
                // Null clears a pending placement but not a pending removal.
                DieToPlace = null;
            }
        }

        //This is robust for allowing it to only be called when the die is actually in the payment location.
        public void RemoveDie(Die die)
        {
            // Any other die leaves both pending moves as they were.
            if (DiceUsedForPayment.Contains(die))
            {
                DieToPlace = null;
                DieToRemove = die;
            }
        }

        public bool IsValidDiePlacement(Die die)
        {
            // Once the payment is sufficient, a skill with a fixed CostAmount refuses further
            // dice.
            if (HasSufficientDicePayment())
            {
                if (SkillController.CostAmount != null)
                {
                    return false;
                }
            }

            //Free skills can never accept a die, because they are already paid for.
            if (SkillController.IsFree)
            {
                return false;
            }

            //Determine whether the type is valid.
            if (!IsValidDieTypeForSkill(die, SkillController))
            {
                return false;
            }

            if (!IsEnabled)
            {
                return false;
            }

            // A die that must cover an armor box can't be used as payment.
            if (die.MustCoverArmorBox)
            {
                return false;
            }

            return true;
        }

        public bool CanAcceptMoreDice()
        {
            // A cap on the total paid value blocks more dice. For example, with a cap of 6, a 4
            // and a 2 already placed block a third die.
            int? maxDieValuePayment = SkillController.MaximumDieValuePayment;
            if (maxDieValuePayment != null)
            {
                if (DiceUsedForPayment.Where((d) => d.HasCurrentValue).Select((d) => d.CurrentValue.Value).Sum() >= maxDieValuePayment.Value)
                {
                    return false;
                }
            }

            //If the payment is already sufficient and it does not accept dynamic box values, it has reached its limit.
            if (HasSufficientDicePayment() && !SkillController.HasDynamicBoxValue)
            {
                return false;
            }

            return true;
        }

        public bool HasSufficientDicePayment(IEnumerable<Die> extraDice = null)
        {
            IEnumerable<Die> dice = DiceUsedForPayment;
            if (extraDice != null)
            {
                // Union removes duplicates, so a die already in payment is not counted twice.
                dice = dice.Union(extraDice);
            }

            if (HasBeenPaidFor)
            {
                return true; //The SkillActivation can be paid for by actually moving the dice into payment, or be paid for when created. Paid for when created means the SkillController's IsFree is true.
            }

            if (SkillController.IsFree)
            {
                return true; //Free skills will always use IsFree to make the payment sufficient.
            }

            if (SkillController.HasDynamicBoxValue)
            {
                return dice.Count() > 0; //Dynamic value skills are only limited by having at least one die in payment.
            }

            // When the cost has a die type, any die of the wrong type makes the payment
            // insufficient.
            if (SkillController.CostDieType != null)
            {
                if (dice.Any((d) => !IsValidDieTypeForSkill(d, SkillController)))
                {
                    return false;
                }

                if (SkillController.CostAmount != null)
                {
                    // Strength and agility costs count dice and need exactly CostAmount of them,
                    // so 2 dice pay a cost of 2 but 3 dice do not. Magic costs sum values instead,
                    // so a 4 and a 3 pay a cost of 6.
                    if (SkillController.IsCostStrength || SkillController.IsCostAgility)
                    {
                        if (dice.Count() == SkillController.CostAmount.Value)
                        {
                            return true;
                        }
                    }
                    else if (SkillController.IsCostMagic)
                    {
                        if (dice.Where((d) => d.HasCurrentValue).Select((d) => d.CurrentValue.Value).Sum() >= SkillController.CostAmount.Value)
                        {
                            return true;
                        }
                    }
                }
            }

            // Anything else is insufficient, including a missing cost type or a null amount.
            return false;
        }

        public override void DoActivation()
        {
            if (DieToPlace != null)
            {
                // Only one pending move runs per activation, and a placement takes priority over a
                // removal.
                MoveDie(DieToPlace, SkillController.PaymentLocation, MoveDieReason.PlacingDieForSkillPayment);
                DieToPlace = null;
            }
            else if (DieToRemove != null)
            {
                HeroCardController owner = FindHeroCardController(DieToRemove.OwnerHeroCard);
                MoveDie(DieToRemove, owner.DicePool, MoveDieReason.RemovingDieFromSkillPayment);
                DieToRemove = null;
            }

            // Free skills are used right after any move.
            if (!DoesRequireViewToFinishPayment)
            {
                UseSkill();
            }
        }

        public void FinishedPayment()
        {
            // For a free skill this branch only logs, because DoActivation has already used the
            // skill.
            if (DoesRequireViewToFinishPayment && HasSufficientDicePayment())
            {
                UseSkill();
            }
            else if (!DoesRequireViewToFinishPayment)
            {
                Log.Warning("View called SkillActivation.FinishedPayment(), which is not required from the view, but not problematic.");
            }
            else
            {
                Log.Warning("View called SkillActivation.FinishedPayment() but the payment was not sufficient to pay for the skill. Skill will not proceed.");
            }
        }

        private void UseSkill()
        {
            HasBeenPaidFor = true;
            DeactivateSelf();
            // The payment record is built before the dice move, because DiceUsedForPayment reads
            // the payment location live.
            List<DieCombo> payment = new List<DieCombo>();
            DiceUsedForPayment.ForEach((d) =>
            {
                payment.Add(new DieCombo(d.DieType, d.CurrentValue));
            });
            MoveDice(DiceUsedForPayment, GeneralSupply, MoveDieReason.ReturningToGeneralSupply, true);
            UseSkill(SkillController, payment);
        }

        public bool WouldDiePlacementFulfillPayment(Die die)
        {
            // Lets the view ask whether dropping this die would complete the payment, such as a
            // second strength die on a strength cost of 2.
            return IsValidDiePlacement(die) && HasSufficientDicePayment(new[] { die });
        }

        public override string ToString()
        {
            string name = SkillController.Identifier;
            string dice = DiceUsedForPayment.ToRecursiveString(", ");
            return string.Format("[SkillActivation: SkillController={0}, DiceUsedForPayment={1}, DieToPlace={2}, DieToRemove={3}, HasBeenPaidFor={4}]", name, dice, DieToPlace, DieToRemove, HasBeenPaidFor);
        }

        public override string ToFriendlyString()
        {
            string cost;
            // The label is [Free], [<type> X] for a dynamic value, or [<type> <amount>]. The last
            // two need a cost type, and the last also needs a cost amount.
            if (SkillController.IsFree)
            {
                cost = "[Free] ";
            }
            else if (SkillController.HasDynamicBoxValue)
            {
                cost = "[" + SkillController.CostDieType.Value + " X] ";
            }
            else
            {
                cost = "[" + SkillController.CostDieType.Value + " " + SkillController.CostAmount.Value + "] ";
            }

            return "Use Skill " + SkillController.Identifier + ": " + cost + SkillController.ToFriendlyString()
                + (IsEnabled ? "" : " [Disabled]");
        }

        /// <summary>
        /// Returns true if the skill's effects are limited by Peril.
        /// </summary>
        public bool IsEffectLimitedByPeril()
        {
            return SkillController.IsEffectLimitedByPeril();
        }
    }
}
