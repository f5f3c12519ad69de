// Stand-in for Steamworks.NET and its SteamManager. Steam is the game's licence check; this stand-in
// always refuses: the API never initialises, so the game takes its no-Steam branch everywhere and
// BuildManager quits at start. The other calls are never reached without Steam.
using System;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
        public static explicit operator AppId_t(uint value) { return new AppId_t { m_AppId = value }; }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public static class SteamAPI
    {
        public static bool RestartAppIfNecessary(AppId_t appId) { return false; }
        public static bool Init() { return false; }
    }

    public static class SteamApps
    {
        public static string GetCurrentGameLanguage() { throw new InvalidOperationException("Steam is not initialised"); }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { throw new InvalidOperationException("Steam is not initialised"); }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { throw new InvalidOperationException("Steam is not initialised"); }
        public static string GetFriendPersonaName(CSteamID id) { throw new InvalidOperationException("Steam is not initialised"); }
        public static void ActivateGameOverlayToUser(string dialog, CSteamID id) { throw new InvalidOperationException("Steam is not initialised"); }
    }

    public static class SteamUserStats
    {
        public static bool SetAchievement(string name) { return false; }
        public static bool StoreStats() { return false; }
    }
}

public class SteamManager : UnityEngine.MonoBehaviour
{
    public static bool Initialized { get { return false; } }
}
