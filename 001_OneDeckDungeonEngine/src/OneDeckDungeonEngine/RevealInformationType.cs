/*
 * Three kinds of information that can be revealed: dice values, doors, discards.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
    public enum RevealInformationType
    {
        RolledDiceValues,
        OpenedDoor,
        DiscardedCard
    }
}
