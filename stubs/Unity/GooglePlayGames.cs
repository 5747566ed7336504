// Stand-in for Google Play Games: activating it makes a platform that never signs in; GooglePlayGames.BasicApi is imported with nothing used, so its namespace is declared empty.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
}
