namespace Handelabra.OneDeckDungeon.Engine
{
    public enum SetChallengeBoxValueType
    {
        NumberOfOpenDoors,
        DamageOnBoss,
    }
}
