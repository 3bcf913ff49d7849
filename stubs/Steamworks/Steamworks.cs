// Stand-in for Steamworks.NET: the Steam client is not running on this machine, so every call answers
// the way Steamworks does without a logged-in Steam user (false, 0, empty, invalid handles) and no
// callback or call result ever fires.
using System;

namespace Steamworks
{
    public enum EFriendFlags { k_EFriendFlagNone = 0, k_EFriendFlagImmediate = 4 }

    public enum ELeaderboardDisplayType { k_ELeaderboardDisplayTypeNone = 0, k_ELeaderboardDisplayTypeNumeric = 1 }

    public enum ELeaderboardSortMethod { k_ELeaderboardSortMethodNone = 0, k_ELeaderboardSortMethodAscending = 1, k_ELeaderboardSortMethodDescending = 2 }

    public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodNone = 0, k_ELeaderboardUploadScoreMethodKeepBest = 1, k_ELeaderboardUploadScoreMethodForceUpdate = 2 }

    public enum EResult { k_EResultOK = 1, k_EResultFail = 2 }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t();
    }

    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoreUploaded_t
    {
        public byte m_bSuccess;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public int m_nScore;
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate func;

        private Callback(DispatchDelegate func) { this.func = func; }

        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate func;
        private SteamAPICall_t call;

        private CallResult(APIDispatchDelegate func) { this.func = func; }

        public static CallResult<T> Create(APIDispatchDelegate func = null) { return new CallResult<T>(func); }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            // Steamworks.NET's Set also unregisters any pending call and registers the new handle
            // with its dispatcher; here the handle and delegate are only kept.
            if (func != null) this.func = func;
            call = hAPICall;
        }
    }

    public static class SteamAPI
    {
        public static void RunCallbacks() { }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return new CSteamID(0); }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return string.Empty; }
        public static int GetFriendCount(EFriendFlags iFriendFlags) { return 0; }
        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags) { return new CSteamID(0); }
        public static string GetFriendPersonaName(CSteamID steamIDFriend) { return string.Empty; }
        public static int GetLargeFriendAvatar(CSteamID steamIDFriend) { return 0; }
        public static bool InviteUserToGame(CSteamID steamIDFriend, string pchConnectString) { return false; }
    }

    public static class SteamUtils
    {
        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            pnWidth = 0;
            pnHeight = 0;
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize) { return false; }
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() { return false; }
        public static bool StoreStats() { return false; }
        public static bool GetStat(string pchName, out int pData) { pData = 0; return false; }
        public static bool SetStat(string pchName, int nData) { return false; }
        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = false; return false; }
        public static bool SetAchievement(string pchName) { return false; }

        public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
        {
            return SteamAPICall_t.Invalid;
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            return SteamAPICall_t.Invalid;
        }
    }
}
