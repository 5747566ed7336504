/*
 * Reads one side of a hero card from JSON: its four stats and the innate skill definition, which
 * is looked up in DefinitionCache by its identifier.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
    using Boomlagoon.JSON;
    using Model;

    public class HeroCardSideDefinition : BaseDefinition
    {
        public int Strength { get; private set; }

        public int Agility { get; private set; }

        public int Magic { get; private set; }

        public int Health { get; private set; }

        public SkillDefinition InnateSkillDefinition { get; private set; }

        public HeroCardSideDefinition(JSONObject jsonObject, string identifier) : base(jsonObject, identifier, true)
        {
        }

        public override void LoadJSON(JSONObject jsonObject)
        {
            // If GetInteger returns null for any of these four keys, calling .Value throws
            // InvalidOperationException and loading stops.
            Strength = GetInteger(jsonObject, "strength").Value;
            Agility = GetInteger(jsonObject, "agility").Value;
            Magic = GetInteger(jsonObject, "magic").Value;
            Health = GetInteger(jsonObject, "health").Value;

            string skillIdentifier = GetString(jsonObject, "innateSkillIdentifier");

            // A missing skill identifier only logs an error; InnateSkillDefinition stays null and
            // the stats already loaded are kept.
            if (skillIdentifier != null)
            {
                InnateSkillDefinition = DefinitionCache.GetSkillDefinition(skillIdentifier);
            }
            else
            {
                Log.Error("Hero " + Identifier + " does not have a innateSkillIdentifier.");
            }
        }
    }
}
