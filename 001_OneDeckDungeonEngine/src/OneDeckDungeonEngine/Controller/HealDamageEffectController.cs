/*
 * Heals wounds by a fixed amount and, in Forest of Shadows mode, can remove poison (the orPoison
 * flag). It runs directly through DoEffect, or as a reaction in AfterAction when an action meets
 * its condition. In the reaction case it takes over the action's pending responses and calls them
 * when healing finishes. The target is the set beneficiary, the only hero, the owner hero, or the
 * single hero needing healing; failing all of these, a hero selection opens. It also reports the
 * healing amount when asked, adding potion tokens for effects conditioned on using a potion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class HealDamageEffectController : EffectController
    {
        /// <summary>
        /// Set by AfterAction once an action has met the condition, so ShouldHealNow passes without
        /// calling IsConditionMet again. It is cleared when healing starts.
        /// </summary>
        private bool _conditionAlreadyMet;

        #region Properties

        public override HeroCardController AutomaticBeneficiaryHero
        {
            get
            {
                // Example: two heroes in Forest of Shadows mode, one wounded and the other only
                // poisoned. Both qualify, the count is 2, and the result is null. Outside that
                // mode only the wounded hero counts and is returned. With nobody needing healing
                // the result is also null.
                if (NumberOfHeroes == 1)
                {
                    return OnePlayerHero;
                }

                IEnumerable<HeroCardController> heroesToHeal = HeroCardControllers.Where(hcc => hcc.Wounds > 0);
                if (IsForestOfShadowsMode)
                {
                    IEnumerable<HeroCardController> poisonedHeroes = HeroCardControllers.Where(hcc => hcc.NumberOfPoisonTokens > 0);
                    // Union means a hero who is both wounded and poisoned is counted once.
                    heroesToHeal = heroesToHeal.Union(poisonedHeroes).Distinct();
                }

                if (heroesToHeal.Count() == 1)
                {
                    return heroesToHeal.First();
                }
                return null;
            }
        }

        public int AmountOfHealing
        {
            get;
            private set;
        }

        public override string ShortBody
        {
            get
            {
                // When healing can't happen now but there is a child effect, the child's short
                // text is shown instead.
                if (ShouldHealNow() || ChildEffectController == null)
                {
                    return base.ShortBody;
                }
                return ChildEffectController.ShortBody;
            }
        }

        #endregion

        public HealDamageEffectController(GameController gameController, Effect effect, int amountOfHealing, IEnumerable<Condition> conditions)
            : base(gameController, effect, conditions)
        {
            AmountOfHealing = amountOfHealing;
            AddToAskList(AskType.AmountOfDamageHealed);
        }

        public override bool CanBeActivatedNow()
        {
            // True when the total wounds across heroes is above zero. In Forest of Shadows mode,
            // any poison token also makes it true.
            bool canBeActivated = HeroCardControllers.Select(hcc => hcc.Wounds).Sum() > 0;
            if (IsForestOfShadowsMode)
            {
                canBeActivated |= HeroCardControllers.Select(hcc => hcc.NumberOfPoisonTokens).Sum() > 0;
            }
            return canBeActivated;
        }

        public override bool CanBeEnabledNow()
        {
            // Disabled while any active card selection offers a hero among its choices. That
            // includes this controller's own HeroToHeal selection while it is open.
            if (IsActivated<SelectCardActivation>(a => a.CardChoices.Any(cc => cc.IsHero)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This private overload carries the callback to run after healing. The public DoEffect
        /// passes null.
        /// </summary>
        private void DoEffect(Action<GameAction> response)
        {
            if (ShouldHealNow())
            {
                _conditionAlreadyMet = false;
                HeroCardController heroToHeal = DetermineWhoCanBeHealed();
                UsePotionAction usePotionAction = SourceUsePotionAction;
                // Poison removal is allowed in Forest of Shadows mode unless the source potion is
                // being used automatically.
                bool orPoison = false;
                if (IsForestOfShadowsMode)
                {
                    if (usePotionAction == null || !usePotionAction.IsBeingUsedAutomatically)
                    {
                        orPoison = true;
                    }
                }

                if (heroToHeal == null)
                {
                    // When no hero can be determined, healing and the response happen later in the
                    // selection's callback. The child effect runs only on the direct path below.
                    ActivateSelectCard(HeroCardControllersAsCardControllers, SelectCardsReason.HeroToHeal, a =>
                    {
                        HealDamage(a.SelectedCard.ToHero(), AmountOfHealing, response, orPoison);
                    }, null, null, true);
                }
                else
                {
                    HealDamage(heroToHeal, AmountOfHealing, response, orPoison);
                    DoChildEffectIfApplicable();
                }
            }
            else
            {
                // Even when nothing is healed, the response is called with null, so responses
                // taken from an action in AfterAction still run.
                if (response != null)
                {
                    response(null);
                }
            }
        }

        public override void DoEffect()
        {
            DoEffect(null);
        }

        private HeroCardController DetermineWhoCanBeHealed()
        {
            // Order of choice: BeneficiaryHero, then the only hero, then the owner hero, then the
            // single hero who is wounded (or, in Forest of Shadows mode, poisoned). Returns null
            // when zero or several heroes qualify. Unlike AutomaticBeneficiaryHero, the owner hero
            // is tried here before the wounded-hero check.
            HeroCardController hero = BeneficiaryHero;
            if (hero == null)
            {
                if (NumberOfHeroes == 1)
                {
                    hero = OnePlayerHero;
                }
                else if (OwnerHeroCardController != null)
                {
                    hero = OwnerHeroCardController;
                }
                else
                {
                    IEnumerable<HeroCardController> heroesToHeal = HeroCardControllers.Where(hcc => hcc.Wounds > 0);
                    if (IsForestOfShadowsMode)
                    {
                        heroesToHeal = heroesToHeal.Union(HeroCardControllers.Where(hcc => hcc.NumberOfPoisonTokens > 0)).Distinct();
                    }

                    if (heroesToHeal.Count() == 1)
                    {
                        hero = heroesToHeal.First();
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return hero;
        }

        private bool ShouldHealNow()
        {
            // A heroic feat that provides the potion token but can't heal damage blocks healing,
            // whatever the condition says.
            if (SourceUsePotionAction != null && SourceUsePotionAction.HeroicFeatProvidingPotionToken != null && !SourceUsePotionAction.HeroicFeatProvidingPotionToken.CanHealDamage())
            {
                return false;
            }
            // _conditionAlreadyMet short-circuits the IsConditionMet call.
            return CanBeActivatedNow() && (_conditionAlreadyMet || IsConditionMet());
        }

        public override void AfterAction(GameAction action)
        {
            int? amount = null;
            if (DoesGameActionMeetCondition(action, ActionTiming.After, ref amount))
            {
                // It does not react to the use of this effect's own potion, or to potion uses
                // whose providing heroic feat can't heal damage.
                if (action is UsePotionAction)
                {
                    UsePotionAction usePotionAction = action as UsePotionAction;
                    if (OwnerPotionController != null && usePotionAction.PotionBeingUsed == OwnerPotionController)
                    {
                        return;
                    }
                    if (usePotionAction.HeroicFeatProvidingPotionToken != null && !usePotionAction.HeroicFeatProvidingPotionToken.CanHealDamage())
                    {
                        return;
                    }
                }

                _conditionAlreadyMet = true;
                // The action's responses are removed and wrapped in one callback, so they run
                // after healing has finished, which may be after a hero selection, instead of
                // straight away. Each one receives the action the heal passes back.
                IEnumerable<Action<GameAction>> responses = action.RemoveAllResponses();
                Action<GameAction> response = a =>
                {
                    if (responses != null)
                    {
                        foreach (Action<GameAction> r in responses)
                        {
                            r(a);
                        }
                    }
                };
                // SourceGameAction is set only while DoEffect runs. If a selection opens, its
                // callback runs after this property has been reset to null.
                SourceGameAction = action;
                DoEffect(response);
                SourceGameAction = null;
            }
        }

        public override int? AskForAmountOfDamageHealed()
        {
            int? amount = null;
            if (ShouldHealNow())
            {
                amount = AmountOfHealing;
            }

            // Example: AmountOfHealing 2, two potion tokens, a UsePotion condition and a policy
            // other than ParentOrChild. If ShouldHealNow is false, the amount is 0 + 2*2 = 4; if
            // it is true, 2 + 4 = 6. Without potion tokens and not healing now, the result is
            // null.
            if (ChildEffectPolicy != Engine.ChildEffectPolicy.ParentOrChild && NumberOfPotionTokens > 0 && Conditions != null)
            {
                if (Conditions.Any(c => c.ConditionType == ConditionType.UsePotion))
                {
                    if (!amount.HasValue)
                    {
                        amount = 0;
                    }
                    amount += AmountOfHealing * NumberOfPotionTokens;
                }
            }
            return amount;
        }

        public override string ToString()
        {
            return string.Format("[HealDamageEffectController: AutomaticBeneficiaryHero={0}, AmountOfHealing={1}, ShortBody={2}]", AutomaticBeneficiaryHero, AmountOfHealing, ShortBody);
        }
    }
}
