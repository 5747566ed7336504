/*
 * Loads a hero card's data from a JSON object: the expansion identifier, the title, two stat sides
 * and a heroic feat. The one-player and two-player sides are each built from their own sub-object.
 * Each side gets its own identifier, made by adding a suffix to this card's identifier, so the two
 * sides can be told apart.
 */
using Boomlagoon.JSON;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    public class HeroCardDefinition : BaseDefinition
    {
        public string Title { get; private set; }
        public HeroCardSideDefinition HeroCardSideOnePlayer { get; private set; }
        public HeroCardSideDefinition HeroCardSideTwoPlayers { get; private set; }
        public HeroicFeatDefinition HeroicFeatDefinition { get; private set; }

        public HeroCardDefinition(string identifier) : base("HeroCardList", "heroes", identifier, true, true)
        {
        }

        public override void LoadJSON(JSONObject jsonObject)
        {
            ExpansionIdentifier = GetString(jsonObject, "expansionIdentifier", false, false);
            Title = GetString(jsonObject, "title", false, false);
            JSONObject onePlayerObject = GetObject(jsonObject, "onePlayer", false);
            HeroCardSideOnePlayer = new HeroCardSideDefinition(onePlayerObject, Identifier + "OnePlayerStats");
            JSONObject twoPlayerObject = GetObject(jsonObject, "twoPlayer", false);
            HeroCardSideTwoPlayers = new HeroCardSideDefinition(twoPlayerObject, Identifier + "TwoPlayerStats");
            HeroicFeatDefinition = GetHeroicFeatDefinition(jsonObject, "heroicFeat", false);
        }
    }
}
