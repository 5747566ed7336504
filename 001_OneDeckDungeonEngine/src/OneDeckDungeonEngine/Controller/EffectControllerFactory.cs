/*
 * Builds the EffectController that runs an Effect. It reads every parameter from the effect's
 * definition, turns its condition types into Condition objects, and then switches on the effect
 * class type to call the matching controller's constructor with the parameters that type needs.
 * When a required parameter is missing, a warning is logged and the done flag makes the method
 * return null without trying anything else. Class types with no case, or with an empty case, fall
 * through to a reflection lookup. That lookup instantiates a class named after the type, or else a
 * plain EffectController; any exception it raises is logged and rethrown.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class EffectControllerFactory
    {
        /// <summary>
        /// Returns null when a case rejects the definition, or when reflection finds a type that is
        /// not an EffectController. Throws when the effect or its definition is null, or when
        /// reflection fails.
        /// </summary>
        public static EffectController CreateInstance(GameController gameController, Effect effect)
        {
            // A null effect is treated as a hard failure: the method throws instead of returning
            // null.
            if (effect == null)
            {
                throw new Exception("EffectControllerFactory.CreateInstance: Effect is null!");
            }

            // Every parameter below is read from the definition, so it must exist before any of
            // them is touched.
            if (effect.EffectDefinition == null)
            {
                throw new Exception("EffectControllerFactory.CreateInstance: Effect's Definition is null: " + effect.Identifier + " from " + effect.Owner);
            }

            EffectController ec = null;

            EffectClassType effectClassType = effect.EffectClassType;
            // Each local is read once from the definition. For the nullable ones, null means the
            // card did not supply that parameter, and the cases below test them for that.
            var amountOfWounds = effect.EffectDefinition.AmountOfWounds;
            var amountOfTime = effect.EffectDefinition.AmountOfTime;

            // This stays null when the definition has neither condition list. DiscardDice,
            // AdjustPoisonTokens and ConvertPoison test for that null, and other controllers
            // receive it as is.
            List<Condition> conditions = null;
            var conditionTypes = effect.EffectDefinition.ConditionTypes;
            var notConditionTypes = effect.EffectDefinition.NotConditionTypes;
            var ifDieCombos = effect.EffectDefinition.IfDieCombos;


            var dieTypes = effect.EffectDefinition.DieTypes;
            var halfWounds = effect.EffectDefinition.HalfWounds;



            var quantityOfDice = effect.EffectDefinition.QuantityOfDice;
            var dieCombos = effect.EffectDefinition.DieCombos;
            var dieCombo = effect.EffectDefinition.DieCombo;
            var fromDieCombos = effect.EffectDefinition.FromDieCombos;
            var toDieCombos = effect.EffectDefinition.ToDieCombos;
            var mustUseOnSkill = effect.EffectDefinition.MustUseOnSkill;
            var pickValue = effect.EffectDefinition.PickValue;

            var adjustment = effect.EffectDefinition.Adjustment;
            var exclusiveDamagePrevention = effect.EffectDefinition.ExclusiveDamagePrevention;
            var ifWounds = effect.EffectDefinition.IfAmountOfWounds;
            var ifTime = effect.EffectDefinition.IfAmountOfTime;
            var timeInsteadOfWounds = effect.EffectDefinition.TimeInsteadOfWounds;
            var mustCoverArmorBox = effect.EffectDefinition.MustCoverArmorBox;

            var setChallengeBoxValueType = effect.EffectDefinition.SetChallengeBoxValueType;
            var minimumValue = effect.EffectDefinition.MinimumValue;
            var ifBoxContent = effect.EffectDefinition.IfBoxContent;
            var beneficiary = effect.EffectDefinition.Beneficiary;
            var canUseOnPerilCost = effect.EffectDefinition.CanUseOnPerilCost;
            var hasDynamicAdjustment = effect.EffectDefinition.HasDynamicAdjustment;
            var selectDieType = effect.EffectDefinition.SelectDieType;

            var ifDieCombosInDicePool = effect.EffectDefinition.IfDieCombosInDicePool;

            var ifPoison = effect.EffectDefinition.IfAmountOfPoison;

            var stateType = effect.EffectDefinition.StateType;
            var amountOfPoison = effect.EffectDefinition.AmountOfPoison;
            var perDieValueOnChallenge = effect.EffectDefinition.PerDieValueOnChallenge;
            var perHeroicDieOnChallenge = effect.EffectDefinition.PerHeroicDieOnChallenge;
            var dieValue = effect.EffectDefinition.DieValue;
            var parentDice = effect.EffectDefinition.ParentDice;

            var ifArmorBox = effect.EffectDefinition.IfArmorBox;
            var ifMultiBox = effect.EffectDefinition.IfMultiBox;
            var ifHeroesHavePoison = effect.EffectDefinition.IfHeroesHavePoison;
            var ifQuantityOfDiceInChallengeBox = effect.EffectDefinition.IfQuantityOfDiceInChallengeBox;
            var ifAllSkullsCovered = effect.EffectDefinition.IfAllSkullsCovered;
            var isChoice = effect.EffectDefinition.IsChoice;

            var replacementSkill = effect.ReplacementSkill;



            // Only one list is used: NotConditionTypes is read only when ConditionTypes is null.
            if (conditionTypes != null)
            {
                conditions = new List<Condition>();
                foreach (var conditionType in conditionTypes)
                {
                    // Every Condition shares the same ifDieCombos, and the last argument false
                    // marks it as a positive test.
                    conditions.Add(new Condition(gameController, conditionType, ifDieCombos, false));
                }
            }
            else if (notConditionTypes != null)
            {
                conditions = new List<Condition>();
                foreach (var notConditionType in notConditionTypes)
                {
                    // Here the last argument is true, which flags each condition as negated.
                    conditions.Add(new Condition(gameController, notConditionType, ifDieCombos, true));
                }
            }

            // Set when a case has already logged a missing parameter. It keeps the reflection
            // fallback below from running, so the method returns null.
            bool done = false;
            // Most cases check that their constructor's required parameters are present before
            // building the controller; the others pass the values straight through.
            switch (effect.EffectClassType)
            {
                case EffectClassType.SpendTime:
                    if (amountOfTime != null)
                    {
                        ec = new SpendTimeEffectController(gameController, effect, amountOfTime.Value, conditions);
                    }
                    else
                    {
                        ShowWarning<SpendTimeEffectController>(effect.Identifier, "amountOfTime", "conditionTypes");
                        done = true;
                    }
                    break;
                case EffectClassType.RollDice:
                    if (dieTypes != null)
                    {
                        ec = new RollDiceEffectController(gameController, effect, dieTypes, quantityOfDice, beneficiary);
                    }
                    else
                    {
                        done = true;
                        ShowWarning<RollDiceEffectController>(effect.Identifier, "dieTypes");
                    }
                    break;
                case EffectClassType.HealDamage:
                    if (amountOfWounds != null)
                    {
                        ec = new HealDamageEffectController(gameController, effect, amountOfWounds.Value, conditions);
                    }
                    else
                    {
                        done = true;
                        ShowWarning<HealDamageEffectController>(effect.Identifier, "amountOfWounds");
                    }
                    break;
                case EffectClassType.PreventConsequences:
                    // Built without any check, so every nullable amount and trigger reaches the
                    // controller as is, possibly null.
                    ec = new PreventConsequencesEffectController(gameController, effect, amountOfWounds, amountOfTime, amountOfPoison, halfWounds, conditions, exclusiveDamagePrevention, ifWounds, timeInsteadOfWounds, canUseOnPerilCost, isChoice);
                    break;
                case EffectClassType.SetHeroicDieConversionRate:
                    // Needs a quantity that is exact and has a maximum. For example, "exactly 2"
                    // gives a rate of 2, while an "up to 2" quantity fails IsExactly and only
                    // logs.
                    if (quantityOfDice != null && quantityOfDice.IsExactly && quantityOfDice.MaximumNumber != null)
                    {
                        ec = new SetHeroicDieConversionRateEffectController(gameController, effect, quantityOfDice.MaximumNumber.Value);
                    }
                    else
                    {
                        done = true;
                        // This case writes its own message instead of using ShowWarning.
                        Log.Warning("Could not create SetHeroicDieConversionRateEffectController because parameter \"quantityOfDice\" was either missing, or did not have an exact value.");
                    }

                    break;
                case EffectClassType.GainDice:
                    if (dieCombos != null)
                    {
                        ec = new GainDiceEffectController(gameController, effect, dieCombos, mustCoverArmorBox, quantityOfDice, beneficiary);
                    }
                    else
                    {
                        done = true;
                        ShowWarning<GainDiceEffectController>(effect.Identifier, "dieCombos");
                    }
                    break;
                case EffectClassType.DiscardDice:
                    // Any one of the three is enough: conditions, die combos, or the parentDice
                    // flag.
                    if (conditions != null || dieCombos != null || parentDice)
                    {
                        ec = new DiscardDiceEffectController(gameController, effect, conditions, dieCombos, parentDice, quantityOfDice);
                    }
                    else
                    {
                        done = true;
                        ShowWarning<DiscardDiceEffectController>(effect.Identifier, "conditions", "dieCombos", "parentDice");
                    }
                    break;
                case EffectClassType.DiscardDiceGainThatManyDice:
                    // This case and the next two build their controllers unchecked, passing
                    // through whatever combos and quantity the definition has, null included.
                    ec = new DiscardDiceGainThatManyDiceEffectController(gameController, effect, dieCombos, dieCombo);
                    break;
                case EffectClassType.ChangeDice:
                    ec = new ChangeDiceEffectController(gameController, effect, quantityOfDice, fromDieCombos, toDieCombos, mustUseOnSkill, pickValue);
                    break;
                case EffectClassType.GainAndChangeDice:
                    ec = new GainAndChangeDiceEffectController(gameController, effect, dieCombos, quantityOfDice, toDieCombos, mustUseOnSkill, pickValue);
                    break;
                case EffectClassType.AdjustDiceValue:
                    // Needs a quantity plus at least one way to compute the new value: a fixed
                    // adjustment, a dynamic adjustment, or a die value.
                    if (quantityOfDice != null && (adjustment != null || hasDynamicAdjustment || dieValue != null))
                    {
                        ec = new AdjustDiceValueEffectController(gameController, effect, quantityOfDice, adjustment, conditions, ifDieCombos, beneficiary, hasDynamicAdjustment, dieValue, parentDice);
                    }
                    else
                    {
                        done = true;
                        ShowWarning<AdjustDiceValueEffectController>(effect.Identifier, "quantityOfDice", "adjustment, hasDynamicAdjustment or dieValue");
                    }
                    break;
                case EffectClassType.RerollDice:
                    // Needs dice to target, given either as combos or through pickValue, and a
                    // quantity of dice to reroll.
                    if ((ifDieCombos != null || pickValue) && quantityOfDice != null)
                    {
                        ec = new RerollDiceEffectController(gameController, effect, ifDieCombos, quantityOfDice, beneficiary, selectDieType, ifDieCombosInDicePool, pickValue);
                    }
                    else
                    {
                        done = true;
                        ShowWarning<RerollDiceEffectController>(effect.Identifier, "ifDieCombos or pickValue", "quantityOfDice");
                    }
                    break;
                case EffectClassType.SetChallengeBoxValue:
                    if (setChallengeBoxValueType != null)
                    {
                        ec = new SetChallengeBoxValueEffectController(gameController, effect, setChallengeBoxValueType.Value, minimumValue);
                    }
                    else
                    {
                        done = true;
                        ShowWarning<SetChallengeBoxValueEffectController>(effect.Identifier, "setChallengeBoxValueType");
                    }
                    break;
                case EffectClassType.AddConsequences:
                    // Needs at least one consequence amount and at least one trigger. For example,
                    // amountOfWounds 1 together with ifTime builds the controller, while
                    // amountOfWounds alone logs a warning.
                    if ((amountOfWounds != null || amountOfTime != null || amountOfPoison != null) && (ifTime != null || ifWounds != null || ifPoison != null || perDieValueOnChallenge != null || perHeroicDieOnChallenge != null || ifQuantityOfDiceInChallengeBox != null || ifAllSkullsCovered))
                    {
                        ec = new AddConsequencesEffectController(gameController, effect, amountOfWounds, amountOfTime, amountOfPoison, ifTime, ifWounds, ifPoison, perDieValueOnChallenge, perHeroicDieOnChallenge, ifQuantityOfDiceInChallengeBox, ifAllSkullsCovered);
                    }
                    else
                    {
                        done = true;
                        ShowWarning<AddConsequencesEffectController>(effect.Identifier, "amountOfWounds, amountOfTime, amountOfPoison", "ifAmountOfTime, ifAmountOfWounds, ifAmountOfPoison, perDieValueOnChallenge, perHeroicDieOnChallenge, ifQuantityOfDiceInChallengeBox");
                    }
                    break;
                case EffectClassType.CannotPlaceDice:
                    if (ifBoxContent != null)
                    {
                        ec = new CannotPlaceDiceEffectController(gameController, effect, ifBoxContent.Value);
                    }
                    else
                    {
                        done = true;
                        ShowWarning<CannotPlaceDiceEffectController>(effect.Identifier, "ifBoxContent");
                    }
                    break;
                case EffectClassType.TakeDamage:
                    // conditions may be null here, since no list was required.
                    ec = new TakeDamageEffectController(gameController, effect, conditions);
                    break;
                case EffectClassType.SwapDiceValues:
                    ec = new SwapDiceValuesEffectController(gameController, effect, dieTypes);
                    break;
                case EffectClassType.ExileDice:
                    // Quantity, conditions and dieTypes all pass through unchecked.
                    ec = new ExileDiceEffectController(gameController, effect, quantityOfDice, conditions, dieTypes);
                    break;
                case EffectClassType.SkipState:
                    if (stateType != null)
                    {
                        ec = new SkipStateEffectController(gameController, effect, stateType.Value);
                    }
                    else
                    {
                        done = true;
                        ShowWarning<SkipStateEffectController>(effect.Identifier, "stateType");
                    }
                    break;
                case EffectClassType.AdjustPoisonTokens:
                    // Requires conditions built from either ConditionTypes or NotConditionTypes.
                    if (conditions != null)
                    {
                        ec = new AdjustPoisonTokensEffectController(gameController, effect, conditions);
                    }
                    else
                    {
                        done = true;
                        ShowWarning<AdjustPoisonTokensEffectController>(effect.Identifier, "conditionTypes");
                    }
                    break;
                case EffectClassType.ConvertPoison:
                    if (conditions != null)
                    {
                        ec = new ConvertPoisonEffectController(gameController, effect, conditions);
                    }
                    else
                    {
                        done = true;
                        ShowWarning<ConvertPoisonEffectController>(effect.Identifier, "conditionTypes");
                    }
                    break;
                case EffectClassType.AdjustChallengeBoxValues:
                    if (adjustment != null)
                    {
                        // adjustment is unwrapped, while the armor-box and multi-box filters pass
                        // through as they are.
                        ec = new AdjustChallengeBoxValuesEffectController(gameController, effect, adjustment.Value, ifArmorBox, ifMultiBox);
                    }
                    else
                    {
                        done = true;
                        ShowWarning<AdjustChallengeBoxValuesEffectController>(effect.Identifier, "adjustment");
                    }
                    break;
                case EffectClassType.ExilePoisonTokens:
                    if (amountOfPoison != null)
                    {
                        ec = new ExilePoisonTokensEffectController(gameController, effect, amountOfPoison.Value, conditions);
                    }
                    else
                    {
                        done = true;
                        ShowWarning<ExilePoisonTokensEffectController>(effect.Identifier, "amountOfPoison");
                    }
                    break;
                case EffectClassType.ReplaceSkill:
                    // Unlike every other parameter, this one comes from the effect itself, not
                    // from its definition.
                    if (replacementSkill != null)
                    {
                        ec = new ReplaceSkillEffectController(gameController, effect, replacementSkill);
                    }
                    else
                    {
                        done = true;
                        ShowWarning<ReplaceSkillEffectController>(effect.Identifier, "replacementSkill");
                    }
                    break;
                //The following Effects are not currently used... but will be it the future.
                case EffectClassType.Invisibility:
                    // This case and each empty one below leave ec null and done false, so they are
                    // resolved by the reflection lookup after the switch.
                    break;
                case EffectClassType.PlaceDice:
                    break;
                case EffectClassType.DiscardInsteadOfLooting:
                    break;
                case EffectClassType.ConvertItemToExperiencePoints:
                    break;
                case EffectClassType.AddDoorToDungeon:
                    break;
                case EffectClassType.RemoveBossDamage:
                    break;
                case EffectClassType.ModifyChallengeBoxes:
                    break;
                case EffectClassType.SetExploreLimit:
                    break;
                case EffectClassType.DealDamage:
                    break;
                case EffectClassType.ExtraSkillItem:
                    break;
                case EffectClassType.IgnoreTime:
                    break;
                case EffectClassType.GainDiceByPayment:
                    break;
                case EffectClassType.AdjustDiceValueByPayment:
                    break;
                case EffectClassType.IgnoreDamageSplitting:
                    break;
                case EffectClassType.SetChallengeBoxArmor:
                    break;
                case EffectClassType.SetChallengeBoxDieType:
                    break;
                case EffectClassType.CannotRerollDice:
                    break;
                case EffectClassType.CannotIncreaseDice:
                    break;
            }

            // Reached for class types whose case built nothing and logged nothing.
            if (ec == null && !done)
            {
                try
                {
                    // The name comes from the enum member; for example, EffectClassType.PlaceDice
                    // gives
                    // "Handelabra.OneDeckDungeon.Engine.Controller.PlaceDiceEffectController".
                    string className = $"Handelabra.OneDeckDungeon.Engine.Controller.{effect.EffectClassType}EffectController";
                    // With no assembly name in the string, Type.GetType searches only the calling
                    // assembly and the core library, and returns null when nothing matches.
                    Type type = Type.GetType(className);
                    if (type != null)
                    {
                        // The class found needs a public constructor taking (GameController,
                        // Effect). Without one, Activator throws and the catch below logs and
                        // rethrows.
                        object objEffectController = Activator.CreateInstance(type, new object[] { gameController, effect });

                        // If the type found is not an EffectController, ec stays null and null is
                        // returned with no log entry.
                        if (objEffectController != null && objEffectController is EffectController)
                        {
                            ec = (EffectController)objEffectController;
                        }
                    }
                    else
                    {
                        Log.Warning("EffectController: No class exists for " + effect.EffectClassType + "EffectController... Creating generic class.");
                        // The fallback is a plain EffectController whose third argument is null.
                        ec = new EffectController(gameController, effect, null);
                    }
                }
                catch (Exception exp)
                {
                    string effectDefString = "";
                    if (effect.EffectDefinition != null)
                    {
                        effectDefString = " with EffectClassType " + effect.EffectClassType;
                    }
                    // The message names the effect, its class type and its owner's identifier. The
                    // exception is then rethrown, so callers see the failure instead of a null.
                    Log.Error("EffectControllerFactory: Could not load EffectController for " + effect.Identifier + effectDefString + " (via " + effect.Owner.Identifier + "). Message: " + exp.Message);
                    throw exp;
                }
            }


            // ec is null when done was set or reflection produced a non-EffectController;
            // otherwise it is a specific, reflected or generic controller.
            return ec;
        }

        /// <summary>
        /// The first argument is the effect identifier and the rest are parameter names. Any name
        /// equal to the identifier is dropped before the remaining names are joined by ToCommaList.
        /// </summary>
        private static void ShowWarning<T>(params string[] identifierAndMissingParameters) where T : EffectController
        {
            string identifier = identifierAndMissingParameters.First();

            Log.Warning(identifier + " could not create " + typeof(T).Name + " because of missing parameters: " + identifierAndMissingParameters.Where(s => s != identifier).ToCommaList());
        }
    }
}
