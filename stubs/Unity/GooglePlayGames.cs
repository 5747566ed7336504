// Stand-in for Google Play Games (GooglePlayGames, .BasicApi): activating it makes a platform that never signs in.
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
    public enum SignInStatus
    {
        Success,
        InternalError,
        Canceled
    }
}
