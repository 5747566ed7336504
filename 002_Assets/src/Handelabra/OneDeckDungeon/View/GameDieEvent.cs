using System;
using UnityEngine.Events;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// A drag of a die: the die and whether it is locked where it lies.
    /// </summary>
    [Serializable]
    public class GameDieEvent : UnityEvent<GameDie, bool>
    {
    }
}
