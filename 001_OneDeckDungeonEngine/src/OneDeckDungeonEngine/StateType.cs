/*
 * Names each state; the members count up from zero, so an unset StateType reads as StartOfFloor.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
	/// <summary>
	/// An enumeration of every state in the state machine.
	/// </summary>
    public enum StateType
    {
        StartOfFloor,
        StartOfTurn,
        ChooseDungeonOption,
        Explore,
        OpenDoor,
        Descend,
        BeforeEncounter,
        StartOfEncounter,
        ChoosePerilOption,
        PerilPayment,
        UseHeroicFeat,
        StartOfRound,
        GatherDice,
        RollDice,
        UseSkillsPlaceDice,
        SufferConsequences,
        StrikeTheBoss,
        EndOfRound,
        ClaimLoot,
        EndOfEncounter,
        EndOfTurn, 
        ResistPoison,
        StartOfBoss,
        /// <summary>
        /// None comes last rather than first, so it is not the default value and must be assigned
        /// explicitly.
        /// </summary>
        None,
    }
}
