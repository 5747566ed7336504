/*
 * Why a challenge box is selected: placing a die, recolouring, or capacity.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
    public enum SelectChallengeBoxReason
    {
        PlaceDie,
        ChangeBoxColor,
        ChangeDiceCapacity
    }
}
