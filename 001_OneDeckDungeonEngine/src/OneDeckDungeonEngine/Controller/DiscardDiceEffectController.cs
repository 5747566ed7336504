/*
 * Discards dice, either dice chosen by the triggering action or dice the owning hero picks, and
 * may then run a child effect. AfterAction fills _diceToDiscard from a matching roll, or from the
 * die moved under the skull-covering condition, and then calls DoEffect. DoEffect discards those
 * dice outright when the quantity allows. Otherwise it builds the discardable set with
 * FindDiscardableDice and prompts the hero. Each discard goes through DiscardDiceResponse, which
 * subclasses override and which also concludes a stored parent roll and decides whether to call
 * the child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class DiscardDiceEffectController : EffectController
    {
        /// <summary>
        /// Dice picked by the triggering action. When they pass the quantity check, DoEffect
        /// discards them without a prompt and then replaces them with an empty list.
        /// </summary>
        private IEnumerable<Die> _diceToDiscard;

        public IEnumerable<DieCombo> SelectableDieCombos { get; private set; }
        public bool ParentDice { get; private set; }
        public Quantity QuantityOfDice { get; private set; }
        public bool? ChildEffectIfDiscarded { get { return this.Effect.EffectDefinition.ChildEffectIfDiscarded; } }

        /// <summary>
        /// Set through SetParentRollDiceAction. While it is set, each discard response raises After
        /// for that roll.
        /// </summary>
        protected RollDiceAction ParentRollDiceAction { get; set; }

        public DiscardDiceEffectController(GameController gameController, Effect effect, IEnumerable<Condition> conditions, IEnumerable<DieCombo> selectableDieCombos, bool parentDice, Quantity quantityOfDice)
            : base(gameController, effect, conditions)
        {
            this.SelectableDieCombos = selectableDieCombos;
            this.ParentDice = parentDice;
            this.QuantityOfDice = quantityOfDice;
            // A missing quantity becomes a NumberType.Any quantity, so later code can read
            // QuantityOfDice without null checks.
            if (this.QuantityOfDice == null)
            {
                this.QuantityOfDice = new Quantity(NumberType.Any, null, null, null);
            }
        }

        public override bool CanBeEnabledNow()
        {
            // An effect that discards its parent's dice follows the parent's enablement instead of
            // its own.
            if (this.ParentDice && this.ParentEffectController != null)
            {
                return this.ParentEffectController.CanBeEnabledNow();
            }
            return base.CanBeEnabledNow();
        }

        public override void AfterAction(GameAction action)
        {
            int? num = null;
            if (DoesGameActionMeetCondition(action, ActionTiming.After, ref num))
            {
                if (DoConditionsHaveConditionType(ConditionType.DieValuesRolled))
                {
                    RollDiceAction rollDiceAction = action as RollDiceAction;
                    // Keeps rolled dice that are not poison, are not owned by the general supply
                    // and match a die combo of any condition. The query is deferred, so it is
                    // evaluated again each time it is counted or read.
                    _diceToDiscard = rollDiceAction.DiceBeingRolled
                                     .Where(d => !d.IsPoison() && !d.OwnerLocation.IsGeneralSupply)
                                     .Where(d => this.Conditions.Any(c => c.IfDieCombos.Any(dc => dc.DoesMatchDie(d))));
                    if (_diceToDiscard.Count() > 0)
                    {
                        DoEffect();
                    }
                }
                else if (DoConditionsHaveConditionType(ConditionType.FirstTimeEachSkullCovered))
                {
                    MoveDieAction moveDieAction = action as MoveDieAction;
                    _diceToDiscard = new Die[] { moveDieAction.DieBeingMoved };
                    if (_diceToDiscard.Count() > 0)
                    {
                        DoEffect();
                    }
                }
            }
        }

        public override void DoEffect()
        {
            if (this.ShouldDiscardDice())
            {
                // Queued dice are discarded directly only when no minimum is set or the minimum is
                // at least their count. For example, minimum 2 with one queued die discards it,
                // while minimum 1 with three queued dice falls through to the prompt below.
                if (_diceToDiscard != null && _diceToDiscard.Count() > 0 &&
                    (!QuantityOfDice.MinimumNumber.HasValue || QuantityOfDice.MinimumNumber.Value >= _diceToDiscard.Count()))
                {
                    DiscardDiceResponse(_diceToDiscard);
                    // Emptying the field means a later DoEffect with no new trigger takes the
                    // prompt path instead of discarding the same dice again.
                    _diceToDiscard = new List<Die>();
                }
                else if (this.SelectableDieCombos != null || this.ParentDice)
                {
                    HeroCardController hero = OwnerHeroCardController;
                    IEnumerable<Die> discardableDice = FindDiscardableDice();
                    if (discardableDice.Count() > 0)
                    {
                        // If the minimum covers every discardable die, there is nothing to choose,
                        // so all of them are discarded without a prompt. For example, minimum 2
                        // with two dice discards both.
                        if (QuantityOfDice.MinimumNumber.HasValue &&
                            QuantityOfDice.MinimumNumber.Value >= discardableDice.Count())
                        {
                            DiscardDiceResponse(discardableDice);
                            return;
                        }

                        // Determine whether the forced dice in the ActivateSelectDice action should be in ascending order
                        IEnumerable<Die> dice = null;
                        // Reaching here means the minimum is below the number of dice available.
                        // When every die has the same type, the lowest values are forced: values
                        // 5, 2 and 4 with minimum 2 force the 2 and the 4.
                        if (QuantityOfDice.MinimumNumber.HasValue && discardableDice.Select(d => d.DieType).Distinct().Count() == 1)
                        {
                            dice = discardableDice.OrderBy(d => d.CurrentValue.Value).Take(QuantityOfDice.MinimumNumber.Value);
                        }

                        // The owning hero is the only decision maker, and the callback discards
                        // whatever dice the hero selects.
                        ActivateSelectDice(discardableDice, QuantityOfDice, (SelectDiceActivation a) =>
                        {
                            DiscardDiceResponse(a.SelectedDice);
                        }, hero.ToEnumerable(), SelectDiceReason.DiscardDice, true, dice);
                    }
                }
            }
        }

        protected virtual bool ShouldDiscardDice()
        {
            return true;
        }

        protected IEnumerable<Die> FindDiscardableDice()
        {
            HeroCardController hero = OwnerHeroCardController;
            IEnumerable<Die> discardable = null;
            if (this.ParentDice)
            {
                if (this.ParentEffectController != null)
                {
                    discardable = this.ParentEffectController.EffectDice;
                }
                else
                {
                    Log.Error("DiscardDiceEffectController.ParentDice was true but the effect dosn't have a parent effect!");
                }
            }
            else
            {
                discardable = hero.DicePool.Dice.Where(d => this.SelectableDieCombos.Any(dc => dc.DoesMatchDie(d)));
            }
            // ToList fixes the result, so callers that count it and then use it see the same set.
            return FindDiscardableDice(d => discardable.Contains(d)).ToList();
        }

        protected virtual void DiscardDiceResponse(IEnumerable<Die> diceToDiscard)
        {
            // The count is taken before DiscardDice runs, so the number handed to the child
            // reflects the dice passed in.
            int numberOfDiceDiscarded = diceToDiscard.Count();

            DiscardDice(diceToDiscard);

            if (this.ParentRollDiceAction != null)
            {
                // Now that the child effect dice have been discarded, call After to conclude the original RollDiceAction.
                this.GameController.AfterAction(ParentRollDiceAction, raiseEvents: true);
            }

            if (this.ChildEffectController != null)
            {
                // The child receives the count even when this method does not go on to call it.
                this.ChildEffectController.NumberOfDiceDiscardedByParentEffect = numberOfDiceDiscarded;
            }

            // Now that we've discarded the dice, check whether to call the child effect. If the ChildEffectIfDiscarded value is set,
            // then only call the child if the parent discarded some dice (and vice versa).
            if (this.ChildEffectPolicy == ChildEffectPolicy.ParentCallsChild && this.ChildEffectIfDiscarded.HasValue)
            {
                if (diceToDiscard.Count() > 0 && ChildEffectIfDiscarded.Value)
                {
                    DoChildEffect();
                }
                else if (diceToDiscard.Count() == 0 && this.ChildEffectIfDiscarded == false)
                {
                    DoChildEffect();
                }
            }
        }

        public void SetParentRollDiceAction(RollDiceAction action)
        {
            this.ParentRollDiceAction = action;
        }
    }
}
