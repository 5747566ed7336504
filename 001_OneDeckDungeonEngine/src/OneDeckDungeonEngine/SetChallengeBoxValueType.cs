/*
 * Whether a set value applies to a damage box or boss damage.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
    public enum SetChallengeBoxValueType
    {
        DamageDiceBox,
        DamageOnBoss,
    }
}
