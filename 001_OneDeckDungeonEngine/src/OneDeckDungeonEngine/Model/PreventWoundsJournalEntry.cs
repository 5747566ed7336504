/*
 * Journal record of wounds prevented and what prevented them. Both values are set once in the
 * constructor.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class PreventWoundsJournalEntry : JournalEntry
    {
        public int NumberOfWoundsPrevented { get; private set; }

        /// <summary>
        /// Typed as BaseModel, so any model object can be recorded as the source.
        /// </summary>
        public BaseModel Source { get; private set; }

        public PreventWoundsJournalEntry(Game game, int numberOfWoundsPrevented, BaseModel sourcePreveningDamage) : base(game)
        {
            NumberOfWoundsPrevented = numberOfWoundsPrevented;
            Source = sourcePreveningDamage;
        }
    }
}
