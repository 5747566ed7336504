// Stand-in for Steamworks.NET: Steam is not running, so nobody is signed in, nothing is unlocked or stored and no callback fires.
using System;

namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1
    }

    public enum EPersonaState
    {
        k_EPersonaStateOffline = 0,
        k_EPersonaStateOnline = 1,
        k_EPersonaStateBusy = 2,
        k_EPersonaStateAway = 3,
        k_EPersonaStateSnooze = 4,
        k_EPersonaStateLookingToTrade = 5,
        k_EPersonaStateLookingToPlay = 6
    }

    public enum EFriendRelationship
    {
        k_EFriendRelationshipNone = 0,
        k_EFriendRelationshipFriend = 3
    }

    [Flags]
    public enum EFriendFlags
    {
        k_EFriendFlagImmediate = 4
    }

    public enum EUniverse
    {
        k_EUniversePublic = 1
    }

    public enum EAccountType
    {
        k_EAccountTypeIndividual = 1
    }

    public enum ELeaderboardDataRequest
    {
        k_ELeaderboardDataRequestGlobal = 0,
        k_ELeaderboardDataRequestFriends = 2
    }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodKeepBest = 1
    }

    public struct AppId_t
    {
        /// <summary>
        /// Ignores the value, so every AppId_t is equal here. In Steamworks.NET, the struct keeps
        /// the app id.
        /// </summary>
        public AppId_t(uint value)
        {
        }
    }

    public struct AccountID_t
    {
        public uint m_AccountID;

        public AccountID_t(uint value)
        {
            m_AccountID = value;
        }
    }

    public struct SteamAPICall_t
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t();
    }

    /// <summary>
    /// Holds no handle, so every leaderboard is the same value here. In Steamworks.NET, it wraps
    /// the handle Steam returns.
    /// </summary>
    public struct SteamLeaderboard_t
    {
    }

    public struct SteamLeaderboardEntries_t
    {
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public static readonly CSteamID Nil = new CSteamID();

        public CSteamID(AccountID_t account, EUniverse universe, EAccountType accountType)
        {
            // Leaves the instance bits 32 to 51 at zero. Steamworks sets instance 1 for an
            // individual account, so account 5, individual, public gives 0x0110000000000005 here
            // but 0x0110000100000005 there.
            m_SteamID = account.m_AccountID | ((ulong)accountType << 52) | ((ulong)universe << 56);
        }

        public AccountID_t GetAccountID() => new AccountID_t((uint)(m_SteamID & 0xFFFFFFFF));

        /// <summary>
        /// Only checks for a non-zero value. Steamworks also rejects bad account types and
        /// universes, and an individual ID with account 0. Such an ID, built with account 0, is
        /// valid here.
        /// </summary>
        public bool IsValid() => m_SteamID != 0;
    }

    public struct UserStatsReceived_t
    {
        public EResult m_eResult;
    }

    public struct GlobalStatsReceived_t
    {
        public EResult m_eResult;
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    public struct LeaderboardScoreUploaded_t
    {
        public byte m_bSuccess;
        public int m_nScore;
        public int m_nGlobalRankNew;
    }

    public struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
        public int m_cDetails;
    }

    // Steam never posts a callback here.
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>();

        public void Unregister()
        {
        }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        public static CallResult<T> Create(APIDispatchDelegate func = null) => new CallResult<T>();

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
        }
    }

    public static class SteamAPI
    {
        public static bool Init() => false;

        public static void RunCallbacks()
        {
        }
    }

    public static class SteamApps
    {
        public static bool BIsDlcInstalled(AppId_t appID) => false;
    }

    public static class SteamUtils
    {
        public static bool IsOverlayEnabled() => false;
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => CSteamID.Nil;
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => "";
        public static EPersonaState GetPersonaState() => EPersonaState.k_EPersonaStateOffline;
        public static int GetFriendCount(EFriendFlags iFriendFlags) => 0;
        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags) => CSteamID.Nil;
        public static string GetFriendPersonaName(CSteamID steamIDFriend) => "";
        public static EPersonaState GetFriendPersonaState(CSteamID steamIDFriend) => EPersonaState.k_EPersonaStateOffline;
        public static EFriendRelationship GetFriendRelationship(CSteamID steamIDFriend) => EFriendRelationship.k_EFriendRelationshipNone;

        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
        }
    }

    // No Steam Cloud: there is no file to list, read or write.
    public static class SteamRemoteStorage
    {
        public static int GetFileCount() => 0;

        public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes)
        {
            pnFileSizeInBytes = 0;
            return "";
        }

        public static bool FileExists(string pchFile) => false;
        public static int GetFileSize(string pchFile) => 0;
        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead) => 0;
        public static bool FileWrite(string pchFile, byte[] pvData, int cubData) => false;
        public static bool FileDelete(string pchFile) => false;
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() => false;
        public static bool StoreStats() => false;
        public static uint GetNumAchievements() => 0;
        public static string GetAchievementName(uint iAchievement) => "";
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey) => "";

        public static bool GetAchievementAndUnlockTime(string pchName, out bool pbAchieved, out uint punUnlockTime)
        {
            pbAchieved = false;
            punUnlockTime = 0;
            return false;
        }

        public static bool SetAchievement(string pchName) => false;
        public static bool ClearAchievement(string pchName) => false;
        public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress) => false;

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            return false;
        }

        public static bool SetStat(string pchName, int nData) => false;

        public static bool GetGlobalStat(string pchStatName, out long pData)
        {
            pData = 0;
            return false;
        }

        public static int GetGlobalStatHistory(string pchStatName, long[] pData, uint cubData) => 0;
        public static SteamAPICall_t RequestGlobalStats(int nHistoryDays) => SteamAPICall_t.Invalid;
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName) => SteamAPICall_t.Invalid;
        public static string GetLeaderboardName(SteamLeaderboard_t hSteamLeaderboard) => "";
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd) => SteamAPICall_t.Invalid;
        public static SteamAPICall_t DownloadLeaderboardEntriesForUsers(SteamLeaderboard_t hSteamLeaderboard, CSteamID[] prgUsers, int cUsers) => SteamAPICall_t.Invalid;

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = new LeaderboardEntry_t();
            return false;
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount) => SteamAPICall_t.Invalid;
    }
}
