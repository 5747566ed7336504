/*
 * Records one skill use together with the turn, round and floor stamped by JournalEntry.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class UseSkillJournalEntry : JournalEntry
    {
        public Skill SkillUsed { get; private set; }

        public UseSkillJournalEntry(Game game, Skill skill):base(game)
        {
            SkillUsed = skill;
        }
    }
}
