// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: the default platform never signs in and reports nothing.
using System;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState
    {
        Online,
        OnlineAndAway,
        OnlineAndBusy,
        Offline
    }

    public enum UserScope
    {
        Global,
        FriendsOnly
    }

    public enum TimeScope
    {
        AllTime
    }

    public struct Range
    {
        public int from;
        public int count;
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        void LoadFriends(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface IAchievement
    {
        void ReportProgress(Action<bool> callback);
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
        bool hidden { get; }
        DateTime lastReportedDate { get; }
    }

    public interface IAchievementDescription
    {
        string id { get; set; }
        string title { get; }
        Texture2D image { get; }
        string achievedDescription { get; }
        string unachievedDescription { get; }
        bool hidden { get; }
        int points { get; }
    }

    public interface IScore
    {
        void ReportScore(Action<bool> callback);
        string leaderboardID { get; set; }
        long value { get; set; }
        DateTime date { get; }
        string formattedValue { get; }
        string userID { get; }
        int rank { get; }
    }

    public interface ILeaderboard
    {
        void SetUserFilter(string[] userIDs);
        void LoadScores(Action<bool> callback);
        bool loading { get; }
        string id { get; set; }
        UserScope userScope { get; set; }
        Range range { get; set; }
        TimeScope timeScope { get; set; }
        IScore localUserScore { get; }
        uint maxRange { get; }
        IScore[] scores { get; }
        string title { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        IAchievement CreateAchievement();
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        ILeaderboard CreateLeaderboard();
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
        void Authenticate(ILocalUser user, Action<bool> callback);
        void Authenticate(ILocalUser user, Action<bool, string> callback);
        void LoadFriends(ILocalUser user, Action<bool> callback);
        void LoadScores(ILeaderboard board, Action<bool> callback);
        bool GetLoading(ILeaderboard board);
    }

    // The platform used when no other is active: nobody signs in, every report fails.
    public class Local : ISocialPlatform
    {
        readonly LocalUser user = new LocalUser();

        public ILocalUser localUser => user;
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) => callback?.Invoke(new IUserProfile[0]);
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) => callback?.Invoke(new IAchievementDescription[0]);
        public void LoadAchievements(Action<IAchievement[]> callback) => callback?.Invoke(new IAchievement[0]);
        public IAchievement CreateAchievement() => null;
        public void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
        public void LoadScores(string leaderboardID, Action<IScore[]> callback) => callback?.Invoke(new IScore[0]);
        public ILeaderboard CreateLeaderboard() => new Leaderboard();
        public void ShowAchievementsUI()
        {
        }
        public void ShowLeaderboardUI()
        {
        }
        public void Authenticate(ILocalUser user, Action<bool> callback) => callback?.Invoke(false);
        public void Authenticate(ILocalUser user, Action<bool, string> callback) => callback?.Invoke(false, "Not signed in");
        public void LoadFriends(ILocalUser user, Action<bool> callback) => callback?.Invoke(false);
        public void LoadScores(ILeaderboard board, Action<bool> callback) => callback?.Invoke(false);
        public bool GetLoading(ILeaderboard board) => false;

        class LocalUser : ILocalUser
        {
            public string userName => "";
            public string id => "";
            public bool isFriend => false;
            public UserState state => UserState.Offline;
            public Texture2D image => null;
            public IUserProfile[] friends => new IUserProfile[0];
            public bool authenticated => false;
            public bool underage => false;
            public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
            public void Authenticate(Action<bool, string> callback) => callback?.Invoke(false, "Not signed in");
            public void LoadFriends(Action<bool> callback) => callback?.Invoke(false);
        }

        class Leaderboard : ILeaderboard
        {
            public void SetUserFilter(string[] userIDs)
            {
            }
            public void LoadScores(Action<bool> callback) => callback?.Invoke(false);
            public bool loading => false;
            public string id { get; set; }
            public UserScope userScope { get; set; }
            public Range range { get; set; }
            public TimeScope timeScope { get; set; }
            public IScore localUserScore => null;
            public uint maxRange => 0;
            public IScore[] scores => new IScore[0];
            public string title => id;
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            // With nothing set, the stub always falls back to Local, while Unity picks the
            // platform's own service, such as Game Center on iOS.
            get { return active ?? (active = new Local()); }
            set { active = value; }
        }

        public static ILocalUser localUser => Active.localUser;

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static ILeaderboard CreateLeaderboard() => Active.CreateLeaderboard();
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}
