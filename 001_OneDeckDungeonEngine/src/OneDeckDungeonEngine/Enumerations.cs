using System;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine
{
    public enum ActionTiming { Before, After }

    /// <summary>
    /// Each value names a question put to effect controllers that registered for it. For example,
    /// SetChallengeBoxArmorEffectController registers ChallengeBoxIsArmor with AddToAskList and
    /// answers it by overriding AskIfChallengeBoxIsArmor.
    /// </summary>
    public enum AskType
    {
        /// <summary>
        /// This asks what the amount of healing is for a hero when they are healed.
        /// </summary>
        AmountOfDamageHealed,
        /// <summary>
        /// This asks if a die can be placed in a challenge box.
        /// </summary>
        DieCanBePlacedInChallengeBox,
        /// <summary>
        /// This asks for the conversion rate out of 100 of a heroic die when it is moved to the discard pile.
        /// </summary>
        HeroicDieConversionRate,
        /// <summary>
        /// This asks if an encounter card can be looted after it has been covered.
        /// </summary>
        EncounterCardCanBeLooted,
        /// <summary>
        /// This asks if a hero can ever use a skill.
        /// </summary>
        HeroCanEverUseSkill,
        /// <summary>
        /// This asks if a challenge box is armor.
        /// </summary>
        ChallengeBoxIsArmor,
        /// <summary>
        /// This asks what the maximum number of doors you can add at once for hero ability.
        /// </summary>
        MaximumNumberOfDoors,
        /// <summary>
        /// This asks what the amount of damage adjustments should be when you use hero ability. This is asked first so that the damage tokens are removed correctly at the end.
        /// </summary>
        AmountOfDamageAdjustments,
        /// <summary>
        /// This asks what the amount of time adjustment should be when you use hero ability. This is asked first so that the time tokens are removed correctly at the end.
        /// </summary>
        AmountOfTimeAdjustments,
        /// <summary>
        /// This asks if a hero has equipped an item/skill but wants to gain a new one. In the case of them creating a new one, does it get put into the discard pile or put back into the deck where it was created from?
        /// </summary>
        HeroMayBreakItemOrSkillLimit,
        /// <summary>
        /// This asks if two heroes have to receive equal amounts of damage (i.e. damage that was dealt by the encounter) in the multi-player game.
        /// </summary>
        HeroesMustSplitDamageEqually,
        /// <summary>
        /// This asks if one or more dice can be rerolled.
        /// </summary>
        DiceCanBeRerolled,
        /// <summary>
        /// This asks if dice values are allowed to be increased.
        /// </summary>
        DieValuesCanBeIncreased,
        /// <summary>
        /// This asks i the value of a challenge box is adjusted.
        /// </summary>
        ChallengeBoxValueIsAdjusted,
        /// <summary>
        /// This asks how much damage to remove when this hero is poisoned.
        /// </summary>
        AmountOfPoisonAdjustments,
        /// <summary>
        /// This is to ask what the dice capacity of a ChallengeBox is. The default behavior is based on the Size of the box.
        /// </summary>
        ChallengeBoxDiceCapacity,
        /// <summary>
        /// This asks is the const of a poison token is remove when they resist poison.
        /// </summary>
        PoisonTokenIsRemovedWhenResistingPoison,
        /// <summary>
        /// This is used to ask how many dice of the given type can be gathered.
        /// </summary>
        GatherDiceAmount,
        /// <summary>
        /// This is used to ask if some of the default behavior for the final suffer occurs.
        /// </summary>
        FinalSufferConsequenceAdjustments,
        /// <summary>
        /// This is used to ask how much damage to remove/adjust when a hero is sufferring skulls.
        /// </summary>
        AmountOfSkullAdjustments,
        /// <summary>
        /// This asks if an activation can be activated or enabled.
        /// </summary>
        ActivationCanBeActivatedOrEnabled,
    }

    /// <summary>
    /// Self is declared first, so it is the value of any unset field of this type.
    /// </summary>
    public enum Beneficiary { /// <summary>
                        /// Just this hero.
                        /// </summary>
                        Self,
        /// <summary>
        /// Just the partner hero
        /// </summary>
        Partner,
        /// <summary>
        /// Just this hero and its partner.
        /// </summary>
        SelfAndPartner,
        /// <summary>
        /// Either just this hero or the partner hero.
        /// </summary>
        SelfOrPartner }

    public enum BoxContent { Skulls, Armor, Dungeon }

    public enum BoxSize { Single, Multi }

    public enum CannotMoveDieReason { StoredHeroicDie, WaitingToBeAssignedValue, LockedInArmorBox, LockedByEffect, WaitingForSelection, DimmingPanelActive, TutorialPanelActive, OnDisabledActivation, RollingDice, MovingDice, BlockingPanelActive }

    public enum CardType { Hero, Dungeon, Encounter, Stairs, Level, BasicSkill }

    /// <summary>
    /// Hammersmash checks for a current peril before granting strength dice and grants none unless
    /// the peril's option is strength.
    /// </summary>
    public enum ChallengeType
    {
        Foe,
        /// <summary>
        /// This is the Peril that any combat encounter gets at the end of a given floor.
        /// </summary>
        Peril,
        /// <summary>
        /// This is the Boss.
        /// </summary>
        Boss
    }

    public enum CheckboxColor
    {
        Green, Yellow, Red
    }

    /// <summary>
    /// ParentThenChild has no comment of its own. As the first value it is the default of an unset
    /// field, so reordering these values changes that default.
    /// </summary>
    public enum ChildEffectPolicy { ParentThenChild, 
        /// <summary>
        /// Either the parent or the child effect can be used but not both.
        /// </summary>
        ParentOrChild, 
        /// <summary>
        /// Both the parent and child effects will always run.
        /// </summary>
        ParentAndChild,
        /// <summary>
        /// The parent effect runs and when it's time to run the child effects it runs the child effects but tells the child to use the parent's DoEffect() as its DoEffect().
        /// </summary>
        ParentCallsChild,
        /// <summary>
        /// The parent effect is never called to run. It is only the child that is run instead, i.e. with LimitWithDurationEffectControllers
        /// </summary>
        ParentReplacedByChild,
    }

    public enum ConditionType 
    { 
        DieValuesRolled, StartOfFloor, BeforeEncounter, AnyBoxesEmpty, SkillUsed, StartOfTurn, BossFight, Descend, Flee, AfterRolling, ChooseDungeonOption, Explore, FirstTimeEachSkullCovered, StartOfEncounter, EndOfRound, UsePotion, DieCombosInDicePool, StartOfRound, GainItemAsLoot, GainPotionToken, ReplaceItem, AutoPotion, SpendPotionToken, ConvertToHeroicDie
    }

    public enum ContinueReason
    {
        SkipDescend,
        SkipConvertExperienceToPotion,
        /// <summary>
        /// This class refers to skipping the option to use a heroic feat.
        /// </summary>
        SkipUseHeroicFeat,
        FinishedPlacingDice,
        SkipAddingDoor,
        SkipUsePotion,
        /// <summary>
        /// This class refers to the fact that the UI might sometimes not be able to determine why it can continue.
        /// </summary>
        Unknown,
    }

    /// <summary>
    /// This defines what deck of cards a hero uses.
    /// </summary>
    public enum DeckType { BaseGame, ForestOfShadows }

    /// <summary>
    /// Hammersmash rolls Heroic dice and then moves Strength dice from the general supply into the
    /// hero's pool. DivineBalance stores Heroic dice.
    /// </summary>
    public enum DieType { Strength, Agility, Magic, Heroic, Poison }

    /// <summary>
    /// Novice is declared first, so it is the default of an unset field; moving values changes
    /// that.
    /// </summary>
    public enum Difficulty { Novice, Standard, Veteran, Fearless }

    /// <summary>
    /// Easy is declared first, so it is the default of an unset field; moving values changes that.
    /// </summary>
    public enum DungeonDifficulty { Easy, Medium, Hard, VeryHard }


}
