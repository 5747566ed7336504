/*
 * Handles dice, damage, healing, time and poison. Most methods build the matching GameAction, run
 * it through DoAction and return it. Damage and poison for two heroes go through
 * ShareBetweenHeroes: each hero first gets an equal base, and any remainder is handed out one
 * point at a time, with the heroes choosing when either could take it. DoActions runs a list of
 * actions and hangs the caller's response on the last one, so callbacks fire only after every
 * share is dealt. Several results are built inside these callbacks and may arrive only after a
 * choice is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public partial class GameController
    {
        #region Dice

        public MoveDieAction MoveDie(BaseController source, Die die, LocationController destination, MoveDieReason reason, bool notifyEffects = true, HeroCardController ownerHeroCard = null)
        {
            return DoAction(new MoveDieAction(this, Game, source, die, destination, reason, ownerHeroCard), notifyEffects);
        }

        public IEnumerable<MoveDieAction> MoveDice(BaseController source, IEnumerable<Die> dice, LocationController destination, MoveDieReason reason, bool notifyEffects = true)
        {
            // The first ToList copies the dice before any move. The second forces the lazy Select
            // to run, so every die moves now rather than whenever the result is enumerated.
            return dice.ToList().Select(d => MoveDie(source, d, destination, reason, notifyEffects)).ToList();
        }

        public RollDiceAction RollDice(BaseController source, IEnumerable<Die> dice, bool notifyEffects = true)
        {
            return DoAction(new RollDiceAction(this, Game, source, dice), notifyEffects);
        }

        /// <summary>
        /// Continues a saved roll: the dice keep the values they were saved with.
        /// </summary>
        public RollDiceAction RollDice(FlowInfo flowInfo, bool notifyEffects = true)
        {
            // The action is built from the saved flow, then run, then its source effect is told of
            // the roll, and only then does AfterAction run.
            var action = new RollDiceAction(this, Game, flowInfo);
            action.DoAction(flowInfo);
            if (action.SourceEffectController != null)
            {
                action.SourceEffectController.AfterRollDiceAction(action);
            }
            AfterAction(action, notifyEffects);
            return action;
        }

        public SetDieValueAction SetDieValue(BaseController source, Die die, int? value)
        {
            return DoAction(new SetDieValueAction(this, Game, source, die, value));
        }

        public AdjustDieValueAction AdjustDieValue(BaseController source, Die die, int adjustment)
        {
            return DoAction(new AdjustDieValueAction(this, Game, source, die, adjustment));
        }

        public SwapDiceValuesAction SwapDiceValues(BaseController source, Die die1, Die die2)
        {
            return DoAction(new SwapDiceValuesAction(this, Game, source, die1, die2));
        }

        public IEnumerable<MoveDieAction> ExileDice(BaseController source, IEnumerable<Die> dice)
        {
            return MoveDice(source, dice, OutOfGame, MoveDieReason.ExileDie);
        }

        /// <summary>
        /// Clears the dice's values, as if they had never been rolled.
        /// </summary>
        public void ResetDice(BaseController source, IEnumerable<Die> dice)
        {
            // Each die is set to null one by one, each through its own SetDieValue action.
            dice.ToList().ForEach(d => SetDieValue(source, d, null));
        }

        public GatherDiceAction GatherDice(BaseController source, HeroCardController hero, int numberOfBonusHeroicDiceToGain)
        {
            return DoAction(new GatherDiceAction(this, Game, source, hero, numberOfBonusHeroicDiceToGain));
        }

        public ConvertDiceToHeroicDieAction ConvertDiceToHeroicDie(BaseController source, IEnumerable<Die> diceToConvert, HeroCardController heroReceivingDie)
        {
            return DoAction(new ConvertDiceToHeroicDieAction(this, Game, source, diceToConvert, heroReceivingDie));
        }

        public SetDieLockedAction SetDieIsLocked(BaseController source, Die die, bool isLocked)
        {
            return DoAction(new SetDieLockedAction(this, Game, source, die, isLocked));
        }

        public SetDieMustCoverArmorBoxAction SetDieMustCoverArmorBox(BaseController source, Die die, bool mustCoverArmorBox)
        {
            return DoAction(new SetDieMustCoverArmorBoxAction(this, Game, source, die, mustCoverArmorBox));
        }

        public SetDieMustSpendOnSkillAction SetDieMustSpendOnSkill(BaseController source, Die die, bool mustSpendOnSkill)
        {
            return DoAction(new SetDieMustSpendOnSkillAction(this, Game, source, die, mustSpendOnSkill));
        }

        #endregion

        #region Damage

        /// <summary>
        /// Damage to the party (no hero given) is split between two heroes: evenly, with the heroes choosing who takes
        /// the odd wound, unless an effect lifts that rule, when they choose who takes each wound.
        /// A hero left without health ends the game.
        /// </summary>
        public IEnumerable<TakeDamageAction> TakeDamage(BaseController source, int amountOfDamage, TakeDamageReason reason, HeroCardController hero = null, Action<IEnumerable<TakeDamageAction>> response = null)
        {
            // Filled in only when takeShares runs. If the heroes must first choose shares, the
            // list returned below is still empty, and the same list is filled once the choice is
            // made.
            var actions = new List<TakeDamageAction>();
            Action<Dictionary<HeroCardController, int>> takeShares = shares =>
            {
                foreach (KeyValuePair<HeroCardController, int> share in shares.Where(s => s.Value > 0))
                {
                    var action = new TakeDamageAction(this, Game, source, share.Key, share.Value, reason);
                    // Each hero's action checks after it resolves whether that hero is about to
                    // collapse, and if so ends the game as a loss.
                    action.AddResponse(a =>
                    {
                        if (IsHeroAboutToCollapse(share.Key))
                        {
                            GameOver(source, EndingResult.LoseHeroesDefeated);
                        }
                    });
                    actions.Add(action);
                }
                DoActions(actions, response);
            };

            // A named hero, or the only hero, takes the whole amount with no sharing.
            if (hero != null || NumberOfHeroes == 1)
            {
                takeShares(new Dictionary<HeroCardController, int> { { hero ?? OnePlayerHero, amountOfDamage } });
            }
            else
            {
                // Splitting equally gives each hero half, rounded down, and the heroes choose who
                // takes the odd wound. For 5 damage that is 2 each plus 1 chosen. Without the
                // equal split the base is 0, so every wound is chosen one at a time; 1 damage also
                // gives a base of 0.
                int perHero = ShouldSplitDamageEqually() ? amountOfDamage / 2 : 0;
                ShareBetweenHeroes(source, amountOfDamage, perHero, perHero > 0 ? SelectCardsReason.HeroToTakeExtraDamage : SelectCardsReason.HeroToTakeOneDamage, (hcc, share) => true, takeShares);
            }

            return actions;
        }

        public SetTakeDamageValuesAction SetTakeDamageValues(BaseController source, TakeDamageAction action, int wounds)
        {
            return DoAction(new SetTakeDamageValuesAction(this, Game, source, action, wounds));
        }

        /// <summary>
        /// With orPoison, healing left over once the hero's wounds are gone removes poison tokens instead.
        /// </summary>
        public void HealDamage(BaseController source, HeroCardController hero, int amount, bool orPoison = false, Action<GameAction> response = null)
        {
            // Poison is removed only with healing left over after all wounds, and never more than
            // the hero holds. For example, with 2 wounds, 4 poison and 5 healing: 5 minus 2 leaves
            // 3, and min(4, 3) removes 3 poison.
            int poisonToRemove = orPoison ? Math.Min(hero.NumberOfPoisonTokens, amount - Math.Min(hero.Wounds, amount)) : 0;
            // The heal still carries the full amount. When poison is also removed, the response
            // moves to the poison step so it is called only once, after the last step.
            DoAction(new HealDamageAction(this, Game, source, hero, amount, poisonToRemove > 0 ? null : response));
            if (poisonToRemove > 0)
            {
                AdjustPoisonTokensOnHero(source, hero, -poisonToRemove, MovePoisonTokensReason.InsteadOfHealingDamage, actions =>
                {
                    if (response != null)
                    {
                        // The response gets the first poison action, or null if there is none.
                        response(actions.FirstOrDefault());
                    }
                });
            }
        }

        public HealDamageAction HealDamage(BaseController source, BossController boss, int amount)
        {
            return DoAction(new HealDamageAction(this, Game, source, boss, amount));
        }

        public PreventWoundsAction PreventWounds(BaseController source, TakeDamageAction action, int numberOfWoundsToPrevent)
        {
            return DoAction(new PreventWoundsAction(this, Game, source, action, numberOfWoundsToPrevent));
        }

        /// <summary>
        /// The heroes win once the boss has no health left.
        /// </summary>
        public TakeDamageAction StrikeBoss(BaseController source, int amountOfWounds)
        {
            BossController boss = DungeonCardController.BossController;
            var action = new TakeDamageAction(this, Game, source, boss, amountOfWounds, TakeDamageReason.StrikingTheBoss);
            action.AddResponse(a =>
            {
                // Checked after the boss's damage resolves; health at or below zero ends the game
                // as a win.
                if (boss.CurrentHealth <= 0)
                {
                    GameOver(source, EndingResult.WinBossDefeated);
                }
            });
            return DoAction(action);
        }

        public SufferConsequencesAction SufferConsequences(BaseController source)
        {
            return DoAction(new SufferConsequencesAction(this, Game, source, null));
        }

        public AdjustSufferConsequencesValuesAction AdjustSufferConsequencesValues(BaseController source, SufferConsequencesAction suffer, int? woundsAdjustment, int? timeAdjustment, int? poisonAdjustment)
        {
            return DoAction(new AdjustSufferConsequencesValuesAction(this, Game, source, suffer, woundsAdjustment, timeAdjustment, poisonAdjustment));
        }

        #endregion

        #region Time

        /// <summary>
        /// Each time spent discards the top card of the deck; time the deck cannot pay for once the stairs show becomes stairs tokens.
        /// Spending no time does nothing but call the response.
        /// </summary>
        public IEnumerable<GameAction> SpendTime(BaseController source, int amountOfTime, SpendTimeReason reason, Action response = null)
        {
            var actions = new List<GameAction>();
            // Zero or negative time creates no action, so the returned list is empty and the
            // response, if any, is called straight away.
            if (amountOfTime > 0)
            {
                var action = new SpendTimeAction(this, Game, source, amountOfTime, reason);
                if (response != null)
                {
                    // The response is attached before DoAction, so it fires once the time has been
                    // spent.
                    action.AddResponse(a => response());
                }
                actions.Add(DoAction(action));
            }
            else if (response != null)
            {
                response();
            }
            return actions;
        }

        public PreventSpendingTimeAction PreventSpendingTime(BaseController source, SpendTimeAction action, int amountOfTimeToPrevent)
        {
            return DoAction(new PreventSpendingTimeAction(this, Game, source, action, amountOfTimeToPrevent));
        }

        #endregion

        #region Poison

        public ResistPoisonAction ResistPoison(BaseController source, int? initialRoll, bool autoSucceed = false)
        {
            return DoAction(new ResistPoisonAction(this, Game, source, initialRoll, NumberOfLeavesOnOpenDoors, autoSucceed));
        }

        public void MovePoisonTokens(BaseController source, LocationController fromLocation, LocationController toLocation, int adjustment, MovePoisonTokensReason reason, Action<IEnumerable<MovePoisonTokensAction>> response = null)
        {
            DoActions(new List<MovePoisonTokensAction> { new MovePoisonTokensAction(this, Game, source, fromLocation, toLocation, adjustment, reason) }, response);
        }

        /// <summary>
        /// Moves poison tokens between the general supply and a hero (positive amount: onto the hero). With no hero given,
        /// two heroes share new tokens evenly, choosing who takes the odd one, and choose whose tokens are removed.
        /// </summary>
        public void AdjustPoisonTokensOnHero(BaseController source, HeroCardController hero, int amount, MovePoisonTokensReason reason, Action<IEnumerable<MovePoisonTokensAction>> response = null)
        {
            // The sign of amount sets the direction and the shares carry only sizes. Positive
            // amounts move tokens from the supply onto a hero, and others move them back; heroes
            // with a share of zero get no action.
            Action<Dictionary<HeroCardController, int>> moveShares = shares => DoActions(shares.Where(s => s.Value > 0)
                .Select(s => amount > 0
                    ? new MovePoisonTokensAction(this, Game, source, GeneralSupply, s.Key.TokenLocation, s.Value, reason)
                    : new MovePoisonTokensAction(this, Game, source, s.Key.TokenLocation, GeneralSupply, s.Value, reason))
                .ToList(), response);

            if (hero != null || NumberOfHeroes == 1)
            {
                // The magnitude is used because moveShares already takes its direction from the
                // sign of amount.
                moveShares(new Dictionary<HeroCardController, int> { { hero ?? OnePlayerHero, Math.Abs(amount) } });
            }
            else if (amount > 0)
            {
                // Adding tokens: each hero gets half, rounded down, and the heroes choose who
                // takes the odd one. For 3 tokens that is 1 each plus 1 chosen; for 1 token the
                // base is 0, hence the HeroToTakeOnePoison reason.
                ShareBetweenHeroes(source, amount, amount / 2, amount > 1 ? SelectCardsReason.HeroToTakeExtraPoison : SelectCardsReason.HeroToTakeOnePoison, (hcc, share) => true, moveShares);
            }
            else
            {
                // Removing tokens: the base is 0, and a token can go to a hero only while that
                // hero holds more than its share so far, so no hero loses more than it has. When
                // neither hero can take more, sharing stops and the rest is not removed; a hero
                // holding 1 and one holding 0 lose 1 in total even if 3 were asked.
                ShareBetweenHeroes(source, -amount, 0, SelectCardsReason.HeroToRemovePoison, (hcc, share) => hcc.NumberOfPoisonTokens > share, moveShares);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Gives each hero perHero, then one point at a time the rest to a hero that canTakeMore (the heroes choose when two can),
        /// then calls the response with every hero's share.
        /// </summary>
        private void ShareBetweenHeroes(BaseController source, int amount, int perHero, SelectCardsReason reason, Func<HeroCardController, int, bool> canTakeMore, Action<Dictionary<HeroCardController, int>> response)
        {
            // Every hero starts at perHero. Only the remainder, amount minus perHero times the
            // number of heroes, is handed out one point at a time.
            var shares = HeroCardControllers.ToDictionary(hcc => hcc, hcc => perHero);
            Action<int> shareNext = null;
            shareNext = left =>
            {
                // The heroes who can take more are worked out again for each point, because their
                // shares change as points are given.
                List<HeroCardController> choices = HeroCardControllers.Where(hcc => canTakeMore(hcc, shares[hcc])).ToList();
                // Sharing ends when nothing is left or nobody can take more; either way the
                // response gets the shares as they stand.
                if (left <= 0 || choices.Count == 0)
                {
                    response(shares);
                }
                else if (choices.Count == 1)
                {
                    // With a single eligible hero the point is given without asking, so the heroes
                    // are asked only when both could take it.
                    shares[choices[0]]++;
                    shareNext(left - 1);
                }
                else
                {
                    // The next point is handed out only from inside the selection callback, so the
                    // remaining points wait until each choice is made.
                    ActivateSelectCard(source, choices, reason, a =>
                    {
                        shares[a.SelectedCard.ToHero()]++;
                        shareNext(left - 1);
                    }, null, null, true);
                }
            };
            shareNext(amount - perHero * NumberOfHeroes);
        }

        /// <summary>
        /// Does the actions in turn; the response follows the last one (or comes at once when there are none).
        /// </summary>
        private void DoActions<T>(List<T> actions, Action<IEnumerable<T>> response) where T : GameAction
        {
            // The response is attached to the last action before any of them runs, so it fires
            // after all are done. An empty list calls it at once.
            if (response != null)
            {
                if (actions.Count == 0)
                {
                    response(actions);
                }
                else
                {
                    actions.Last().AddResponse(a => response(actions));
                }
            }
            // The actions run in list order, each through DoAction.
            actions.ForEach(a => DoAction(a));
        }

        #endregion
    }
}
