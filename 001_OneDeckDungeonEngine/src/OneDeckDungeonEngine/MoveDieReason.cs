/*
 * Tags each die movement with its cause, so moves between the same places can be told apart by why
 * they happened.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
	/// <summary>
	/// An enumeration of every reason a die can move.
	/// </summary>
    public enum MoveDieReason
    {
        /// <summary>
        /// Members carry implicit values counting up from zero, so an unset reason reads as
        /// GatheringDice and reordering members changes their numbers.
        /// </summary>
        GatheringDice,
        PlacingDieInChallengeBox,
		RemovingDieFromChallengeBox,
        ReturningToGeneralSupply,
        ConvertingToHeroicDie,
        Effect,
        SkillPayment,
        PlacingDieForSkillPayment,
        RemovingDieFromSkillPayment,
        StoringHeroicDie,
        HeroicFeatDiceCannotBeUsedDuringBossFight,
        WaitingToPlaceDie,
        ChangingDie,
        DiscardingDice,
        Debugging,
        GetBonusHeroicDie,
        ResistPoison,
        ReturningToOutOfGame,
        ExileDie
    }
}
