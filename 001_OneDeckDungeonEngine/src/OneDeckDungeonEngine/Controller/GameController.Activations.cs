/*
 * Turns each kind of player choice into an Activation and registers it through AddActivation.
 * Typed callbacks are adapted to the base Activation callback by ToResponse. Some offers come
 * bundled with others: opening doors and peril options also offer the special skills in
 * _specialSkillActivationList that can be used right now, and the experience-to-potion offer comes
 * with a Continue so the heroes can skip it. ActivateContinue reuses a Continue that is already
 * pending, and ActivateSelectCard can disable the other current activations until the selection is
 * deactivated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public partial class GameController
    {
        /// <summary>
        /// Skills that can be used outside the UseSkillsPlaceDice state; they are offered whenever the choice they act on is offered.
        /// </summary>
        private readonly List<SkillController> _specialSkillActivationList = new List<SkillController>();

        #region Activate (Select) methods

        public void ActivateExplore(BaseController source, Action<ExploreActivation> response = null)
        {
            AddActivation(new ExploreActivation(this, source, null, ToResponse(response)));
        }

        public void ActivateOpenOrEnterDoors(BaseController source, Action<SelectCardActivation> response)
        {
            // Empty door slots are listed as null, so they are dropped before the cards are
            // offered. With doNotDisable null, the other current activations stay enabled while
            // the door is chosen.
            ActivateSelectCard(source, DoorArea.CardControllers.Where(cc => cc != null), SelectCardsReason.OpeningOrEnteringDoor, response, null, null, true);
            // Runs after the door selection is added, so the special skills are offered next to it
            // rather than in place of it.
            ActivateSpecialSkills(source);
        }

        public void ActivateEnterRoomOrFlee(BaseController source, EncounterCardController encounter)
        {
            AddActivation(new EnterRoomOrFleeActivation(this, source, null, encounter));
        }

        public void ActivateRollDice(BaseController source, IEnumerable<Die> dice, RollDiceReason reason, IEnumerable<HeroCardController> decisionMakers, Action<RollDiceActivation> response = null, bool notifyEffects = true)
        {
            AddActivation(new RollDiceActivation(this, source, dice, reason, decisionMakers, ToResponse(response), notifyEffects));
        }

        public void ActivateChallengeBox(BaseController source, ChallengeBoxController box, bool isEnabled, Action<ChallengeBoxActivation> response = null)
        {
            var activation = new ChallengeBoxActivation(this, source, null, box, response);
            // Disabled before AddActivation, so the box is registered already disabled rather than
            // enabled and then switched off.
            if (!isEnabled)
            {
                activation.SetEnabled(source, false, false);
            }
            AddActivation(activation);
        }

        /// <summary>
        /// Unless evenIfExists, an existing ContinueActivation is reused (and given the response) instead of adding another.
        /// </summary>
        public ContinueActivation ActivateContinue(BaseController source, bool evenIfExists, ContinueReason continueReason, Action<ContinueActivation> response = null)
        {
            // Only the first pending Continue is looked at, even if there are several.
            ContinueActivation existing = FindActivations<ContinueActivation>().FirstOrDefault();
            if (existing != null && !evenIfExists)
            {
                // A null response is not added, so reusing a Continue never adds an empty callback
                // to it.
                if (response != null)
                {
                    existing.AddResponse(ToResponse(response));
                }
                return existing;
            }
            return AddActivation(new ContinueActivation(this, source, null, continueReason, ToResponse(response)));
        }

        public void ActivateClaimLoot(BaseController source, EncounterCardController encounterCardController)
        {
            AddActivation(new ClaimLootActivation(this, source, null, encounterCardController));
        }

        public void ActivatePerilOptions(BaseController source, PerilController perilController)
        {
            AddActivation(new PerilOptionsActivation(this, source, null, perilController));
            ActivateSpecialSkills(source);
        }

        public void ActivateConvertExperienceToPotions(BaseController source, int experiencePoints, int numberOfPotions)
        {
            AddActivation(new ConvertExperienceToPotionActivation(this, source, null, experiencePoints, numberOfPotions));
        }

        public void CheckForConvertExperiencePointsToPotionTokenActivation(BaseController source)
        {
            // The IsActivated check keeps the offer from being added a second time while one is
            // still pending.
            if (CanConvertExperienceToPotionTokens() && !IsActivated<ConvertExperienceToPotionActivation>())
            {
                ActivateConvertExperienceToPotions(source, CurrentLevelController.ExperienceToGainPotionToken.Value, 1);
                // Passing false reuses any Continue already pending, so the skip option shares one
                // button with the other skips instead of adding a second one.
                ActivateContinue(source, false, ContinueReason.SkipConvertExperienceToPotion);
            }
        }

        public void ActivateDescend(BaseController source)
        {
            AddActivation(new DescendActivation(this, source, null, null, true));
        }

        public void ActivateConvertDiceToHeroicDie(BaseController source)
        {
            // Every asker may name a conversion rate, and the highest wins. Max over nullable ints
            // ignores nulls and gives null when there are no answers, so the constant applies only
            // then. For example, answers of 2 and null give 2.
            AddActivation(new ConvertDiceToHeroicDieActivation(this, source, null, FindAskers(AskType.HeroicDieConversionRate).Max(e => e.AskForHeroicDieConversionRate()) ?? Constants.NumberOfDiceRequiredToConvertToHeroicDie));
        }

        public void ActivateSkill(BaseController source, SkillController skill)
        {
            // A skill gets at most one pending SkillActivation. The decision maker is the skill's
            // owner hero, or null when the skill has no owner.
            if (!IsActivated<SkillActivation>(a => a.SkillController == skill))
            {
                AddActivation(new SkillActivation(this, source, skill.OwnerHeroCardController?.ToEnumerable(), skill));
            }
        }

        public void AddToSpecialSkillActivationList(SkillController skill)
        {
            // The list works as a set, so adding a skill a second time has no effect.
            if (!_specialSkillActivationList.Contains(skill))
            {
                _specialSkillActivationList.Add(skill);
            }
        }

        private void ActivateSpecialSkills(BaseController source)
        {
            // The filter is evaluated up front with ToList. The whole set of skills to offer is
            // therefore fixed before any of them is activated.
            foreach (SkillController skill in _specialSkillActivationList.Where(sc => CanBeActivatedNow(sc)).ToList())
            {
                ActivateSkill(source, skill);
            }
        }

        public void ActivateHeroicFeat(BaseController source, HeroicFeatController feat, HeroicFeatReason reason, Action<HeroicFeatActivation> response = null)
        {
            AddActivation(new HeroicFeatActivation(this, source, feat.HeroCardController.ToEnumerable(), feat, reason, ToResponse(response)));
        }

        public void ActivateAdjustDiceValue(BaseController source, Quantity quantityOfDice, IEnumerable<Die> diceToActivate, int adjustment, Action<AdjustDiceValueActivation> response, IEnumerable<HeroCardController> decisionMakers, SelectDiceReason reason)
        {
            AddActivation(new AdjustDiceValueActivation(this, source, quantityOfDice, diceToActivate, reason, ToResponse(response), decisionMakers, adjustment));
        }

        public SelectSkillActivation ActivateSelectSkill(BaseController source, IEnumerable<SkillController> skills, SelectSkillReason reason, Action<SelectSkillActivation> response, IEnumerable<HeroCardController> decisionMakers = null)
        {
            return AddActivation(new SelectSkillActivation(this, source, decisionMakers, skills, reason, ToResponse(response)));
        }

        public SelectDiceActivation ActivateSelectDice(BaseController source, IEnumerable<Die> diceChoices, Quantity quantityOfDiceToChoose, Action<SelectDiceActivation> response, IEnumerable<HeroCardController> decisionMakers, SelectDiceReason reason, bool deactivateOnProceed = true, IEnumerable<Die> suggestedSelection = null)
        {
            return AddActivation(new SelectDiceActivation(this, source, quantityOfDiceToChoose, diceChoices, reason, ToResponse(response), decisionMakers, deactivateOnProceed, suggestedSelection));
        }

        public SelectDieTypeActivation ActivateSelectDieType(BaseController source, IEnumerable<DieType> dieTypeChoices, Action<SelectDieTypeActivation> response, IEnumerable<HeroCardController> decisionMakers, SelectDieTypeReason reason, HeroCardController beneficiaryHeroCardController = null)
        {
            return AddActivation(new SelectDieTypeActivation(this, source, decisionMakers, dieTypeChoices, reason, ToResponse(response), beneficiaryHeroCardController));
        }

        public SelectEffectActivation ActivateSelectEffect(BaseController source, IEnumerable<EffectChoice> effectChoices, IEnumerable<HeroCardController> decisionMakers, Action<SelectEffectActivation> response = null)
        {
            return AddActivation(new SelectEffectActivation(this, source, decisionMakers, effectChoices, ToResponse(response)));
        }

        public SelectNumberActivation ActivateSelectNumber(BaseController source, IEnumerable<int> numberChoices, Action<SelectNumberActivation> response, IEnumerable<HeroCardController> decisionMakers, SelectNumberReason reason)
        {
            return AddActivation(new SelectNumberActivation(this, source, decisionMakers, numberChoices, reason, ToResponse(response)));
        }

        public void ActivateSelectChallengeBox(BaseController source, IEnumerable<HeroCardController> decisionMakers, IEnumerable<ChallengeBoxController> boxChoices, Action<SelectChallengeBoxActivation> response, SelectChallengeBoxReason reason)
        {
            AddActivation(new SelectChallengeBoxActivation(this, source, decisionMakers, boxChoices, ToResponse(response), reason));
        }

        /// <summary>
        /// With doNotDisable, the activations already current that it does not exempt are disabled until this one is deactivated.
        /// Without sendToView, the view is not told of the activation (it finds it when it needs it).
        /// </summary>
        public SelectCardActivation ActivateSelectCard(BaseController source, IEnumerable<CardController> cards, SelectCardsReason reason, Action<SelectCardActivation> response, IEnumerable<HeroCardController> decisionMakers = null, Func<Activation, bool> doNotDisable = null, bool sendToView = true)
        {
            // Unlike the other helpers, the response is passed straight through without
            // ToResponse.
            var activation = new SelectCardActivation(this, source, decisionMakers, cards, reason, response, doNotDisable);
            if (doNotDisable != null)
            {
                // Captured before the new activation is added, so the list holds only those
                // enabled at this moment. Only these are enabled again later; activations added in
                // the meantime are not affected.
                List<Activation> disabled = FindActivations(a => a.IsEnabled && !doNotDisable(a)).ToList();
                SetActivationsEnabled(activation, disabled, false, false);
                // Declared as null first so the lambda can refer to itself when it unsubscribes.
                ActivationEvent enableAgain = null;
                enableAgain = a =>
                {
                    // The handler fires for every deactivation, so it acts only when the
                    // deactivated activation is this selection.
                    if (a == activation)
                    {
                        // Unsubscribing before re-enabling makes the handler run once; without
                        // this it would stay attached and keep checking every later deactivation.
                        OnDeactivationInvoker -= enableAgain;
                        SetActivationsEnabled(activation, disabled, true, false);
                    }
                };
                OnDeactivationInvoker += enableAgain;
            }

            return AddActivation(activation, sendToView);
        }

        /// <summary>
        /// A null response stays null instead of turning into a wrapper that calls nothing.
        /// </summary>
        private static Action<Activation> ToResponse<T>(Action<T> response) where T : Activation
        {
            if (response == null)
            {
                return null;
            }
            // The cast expects the activation passed back to be the T it was made for; any other
            // type throws InvalidCastException.
            return a => response((T)a);
        }

        #endregion
    }
}
