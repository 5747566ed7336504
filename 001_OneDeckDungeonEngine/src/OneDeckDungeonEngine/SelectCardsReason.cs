/*
 * Names why a player is asked to pick cards, mostly which hero should receive a gain, roll or
 * penalty.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
    public enum SelectCardsReason
    {
        /// <summary>
        /// Twenty members numbered implicitly from zero, so the default is OpeningOrEnteringDoor
        /// and inserting a member shifts later values.
        /// </summary>
        OpeningOrEnteringDoor,
        ConvertingItemToExperience,
        ConvertingSkillToExperience,
        HeroToTakeExtraDamage,
        HeroToGainItem,
        HeroToGainSkill,
        HeroToGatherDiceFirst,
        HeroToGetBonusHeroicDie,
        HeroToHeal,
        HeroToRollDice,
        HeroToRerollDice,
        HeroToUsePotion,
        HeroToTakeOneDamage,
        HeroToGetConvertedHeroicDie,
        HeroToTakeOnePoison,
        HeroToTakeExtraPoison,
        HeroToRemovePoison,
        ConvertingPoisonToWound,
        DiscardingDoor,
        HeroToTakeTwoDamage
    }
}
