/*
 * Names every place a game piece can sit; an unset value reads as GeneralSupply, the first member.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
    public enum LocationType
    {
        GeneralSupply,
        DicePool,
        Storage,
        Deck,
        Discard,
        OutOfGame,
        ChallengeBox,
        Items,
        Skills,
        ExperiencePoints,
        IdentifiedPotions,
        DoorArea,
        Payment,
        Tokens,
    }
}
