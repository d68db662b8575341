// Stand-in for the phone's game services plug-in (sign-in, achievements, leaderboards, saved
// games, locale, store settings) and its real-time rooms. A plain stand-in: the player starts
// signed out and signs in on request while the device is online; a room holds only the local
// player, and dummies when asked, so a match has no other player unless a test's own call seats a
// peer (Seat), hands in its packets (Receive) or lets it leave (Leave).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<T>();
                }
                return instance;
            }
        }
    }
}

namespace SA.Common.Models
{
    public class Error { public string Message = ""; }
}

public enum UM_ConnectionState { UNDEFINED, CONNECTING, CONNECTED, DISCONNECTED }

public class UM_Result { public bool IsSucceeded; }

public class UM_GameServiceManager : SA.Common.Pattern.Singleton<UM_GameServiceManager>
{
    static UM_GameServiceManager()
    {
        Engine.Resetting += () => { OnPlayerConnected = delegate { }; OnPlayerDisconnected = delegate { }; ActionAchievementsInfoLoaded = delegate { }; };
    }

    public static Action OnPlayerConnected = delegate { };
    public static Action OnPlayerDisconnected = delegate { };
    public static Action<UM_Result> ActionAchievementsInfoLoaded = delegate { };

    public UM_ConnectionState ConnectionSate = UM_ConnectionState.UNDEFINED;
    public readonly HashSet<string> unlockedAchievements = new HashSet<string>();
    public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
    public readonly Dictionary<string, byte[]> savedGames = new Dictionary<string, byte[]>();

    /// <summary>Signs in on the next frame; it fails while the device is offline.</summary>
    public void Connect()
    {
        ConnectionSate = UM_ConnectionState.CONNECTING;
        Engine.Later(() =>
        {
            bool online = Application.internetReachability != NetworkReachability.NotReachable;
            ConnectionSate = online ? UM_ConnectionState.CONNECTED : UM_ConnectionState.DISCONNECTED;
            Debug.Log("Game services: " + ConnectionSate);
            if (online) { OnPlayerConnected(); ActionAchievementsInfoLoaded(new UM_Result { IsSucceeded = true }); }
        });
    }

    public void UnlockAchievement(string id) { if (unlockedAchievements.Add(id)) Debug.Log("Achievement unlocked: " + id); }
    public int GetAchievementProgressInSteps(string id) { return unlockedAchievements.Contains(id) ? 1 : 0; }
    public void SubmitScore(string leaderboardId, long score) { scores[leaderboardId] = score; Debug.Log("Score submitted: " + leaderboardId + " " + score); }
    public void ShowLeaderBoardsUI() { Debug.Log("Game services: leaderboards " + string.Join(", ", scores.Select(s => s.Key + "=" + s.Value))); }
    public void ShowAchievementsUI() { Debug.Log("Game services: achievements " + string.Join(", ", unlockedAchievements)); }

    /// <summary>The signed-in player's saved-game store.</summary>
    public UM_Result SaveGame(string name, byte[] data)
    {
        bool ok = ConnectionSate == UM_ConnectionState.CONNECTED && Application.internetReachability != NetworkReachability.NotReachable;
        if (ok) savedGames[name] = data;
        return new UM_Result { IsSucceeded = ok };
    }
}

public class UM_LocaleInfo { public string CountryCode = ""; }

public class UM_Location : SA.Common.Pattern.Singleton<UM_Location>
{
    static UM_Location() { Engine.Resetting += () => OnLocaleLoaded = delegate { }; }

    public static Action<UM_LocaleInfo> OnLocaleLoaded = delegate { };

    /// <summary>The device locale's country, delivered on the next frame.</summary>
    public void GetLocale()
    {
        Engine.Later(() => OnLocaleLoaded(new UM_LocaleInfo { CountryCode = DeviceSettings.region.ToUpperInvariant() }));
    }
}

public enum UM_InAppType { CONSUMABLE, NON_CONSUMABLE }
public enum ISN_InAppType { CONSUMABLE, NON_CONSUMABLE }
public enum ISN_InAppPriceTier { Price_NONE }

public class UM_InAppProduct
{
    public bool IsOpen;
    public string id = "", DisplayName = "", Description = "", IOSId = "", AndroidId = "", WP8Id = "", AmazonId = "";
    public UM_InAppType Type;
    public ISN_InAppPriceTier PriceTier;
    public Texture2D Texture;
}

public class IOSProductTemplate
{
    public bool IsOpen;
    public string Id = "", DisplayName = "";
    public ISN_InAppPriceTier PriceTier;
    public ISN_InAppType ProductType;
}

public class UM_Achievement { public string id = "", IOSId = "", AndroidId = ""; }
public class UM_Leaderboard { public string id = "", IOSId = "", AndroidId = ""; }

public class UltimateMobileSettings
{
    public static readonly UltimateMobileSettings Instance = new UltimateMobileSettings();
    public readonly List<UM_InAppProduct> InAppProducts = new List<UM_InAppProduct>();
    public readonly List<UM_Achievement> Achievements = new List<UM_Achievement>();
    public readonly List<UM_Leaderboard> Leaderboards = new List<UM_Leaderboard>();
    public void AddProduct(UM_InAppProduct product) { InAppProducts.Add(product); }
    public void AddAchievement(UM_Achievement achievement) { Achievements.Add(achievement); }
    public void AddLeaderboard(UM_Leaderboard leaderboard) { Leaderboards.Add(leaderboard); }
}

public class IOSNativeSettings
{
    public static readonly IOSNativeSettings Instance = new IOSNativeSettings();
    public readonly List<IOSProductTemplate> InAppProducts = new List<IOSProductTemplate>();
}

public static class ISN_Logger
{
    public static void Log(string message, LogType type = LogType.Log) { Debug.Log(message); }
}

// Real-time multiplayer.
public enum GP_GamesStatusCodes { STATUS_OK }
public enum GP_RTM_RoomStatus { ROOM_VARIANT_DEFAULT, ROOM_STATUS_AUTO_MATCHING, ROOM_STATUS_ACTIVE, ROOM_STATUS_DELETED }
public enum GP_RTM_PackageType { RELIABLE }

public class GP_RTM_Result { public GP_GamesStatusCodes status; }

public class GP_RTM_Network_Package
{
    public string participantId;
    public byte[] buffer;
    public GP_RTM_Network_Package(string participantId, byte[] buffer) { this.participantId = participantId; this.buffer = buffer; }
}

public class GP_Participant
{
    public string id, playerId, DisplayName;
    public Texture2D BigPhoto, SmallPhoto;
    public event Action<Texture2D> BigPhotoLoaded = delegate { };

    public GP_Participant(string id, string playerId, string status, string hiResImageUrl, string iconImageUrl, string displayName)
    {
        this.id = id; this.playerId = playerId; DisplayName = displayName;
    }

    /// <summary>
    /// A blank texture named after the player is made and reported at once. The image addresses
    /// passed to the constructor are never used.
    /// </summary>
    public void LoadBigPhoto()
    {
        BigPhoto = new Texture2D { name = DisplayName };
        BigPhotoLoaded(BigPhoto);
    }
}

public class GP_RTM_Room
{
    public GP_RTM_RoomStatus status = GP_RTM_RoomStatus.ROOM_VARIANT_DEFAULT;
    public List<GP_Participant> participants = new List<GP_Participant>();

    /// <summary>A stand-in player: its id holds "-1" and its name is Dummy and the index.</summary>
    public void AddDummyParticipant(int index)
    {
        participants.Add(new GP_Participant("-1" + index, "-1" + index, "6", "", "", "Dummy" + index));
    }
}

public class GooglePlayerTemplate
{
    public string playerId, name;
    public Texture2D BigPhoto;
    public event Action<Texture2D> BigPhotoLoaded = delegate { };

    public void LoadImage()
    {
        BigPhoto = new Texture2D { name = name };
        BigPhotoLoaded(BigPhoto);
    }
}

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
    /// <summary>The signed-in player, named by the GAME_PLAYER setting (default Player).</summary>
    public GooglePlayerTemplate player = new GooglePlayerTemplate
    {
        playerId = "local",
        name = Environment.GetEnvironmentVariable("GAME_PLAYER") ?? "Player"
    };
}

public class GooglePlayRTM : SA.Common.Pattern.Singleton<GooglePlayRTM>
{
    static GooglePlayRTM()
    {
        Engine.Resetting += () =>
        {
            ActionDataRecieved = delegate { }; ActionRoomCreated = delegate { }; ActionRoomConnected = delegate { };
            ActionJoinedRoom = delegate { }; ActionLeftRoom = delegate { }; ActionPeersConnected = delegate { };
            ActionPeersDisconnected = delegate { }; ActionRoomUpdated = delegate { }; ActionRoomAutomatching = delegate { };
        };
    }

    public static Action<GP_RTM_Network_Package> ActionDataRecieved = delegate { };
    public static Action<GP_GamesStatusCodes> ActionRoomCreated = delegate { };
    public static Action<GP_GamesStatusCodes> ActionRoomConnected = delegate { };
    public static Action<GP_GamesStatusCodes> ActionJoinedRoom = delegate { };
    public static Action<GP_RTM_Result> ActionLeftRoom = delegate { };
    public static Action<string[]> ActionPeersConnected = delegate { };
    public static Action<string[]> ActionPeersDisconnected = delegate { };
    public static Action<GP_RTM_Room> ActionRoomUpdated = delegate { };
    public static Action ActionRoomAutomatching = delegate { };

    public GP_RTM_Room currentRoom = new GP_RTM_Room();
    public int variant;
    public readonly List<byte[]> sent = new List<byte[]>();

    public void SetVariant(int value) { variant = value; }

    /// <summary>Opens a room that holds the local player; others join only by a test's Seat.</summary>
    public void FindMatch(int minPlayers, int maxPlayers)
    {
        // minPlayers and maxPlayers are ignored, as is the variant set earlier. The room opens
        // with only the local player and is not matched with anyone else.
        GooglePlayerTemplate me = GooglePlayManager.Instance.player;
        currentRoom = new GP_RTM_Room { status = GP_RTM_RoomStatus.ROOM_STATUS_AUTO_MATCHING };
        currentRoom.participants.Add(new GP_Participant(me.playerId, me.playerId, "2", "", "", me.name));
        Engine.Later(() =>
        {
            ActionRoomCreated(GP_GamesStatusCodes.STATUS_OK);
            ActionRoomUpdated(currentRoom);
            ActionRoomAutomatching();
        });
    }

    /// <summary>Leaving an open room is answered on the next frame; with no room open there is nothing to leave.</summary>
    public void LeaveRoom()
    {
        if (currentRoom.participants.Count == 0 || currentRoom.status == GP_RTM_RoomStatus.ROOM_STATUS_DELETED)
            return;
        currentRoom.status = GP_RTM_RoomStatus.ROOM_STATUS_DELETED;
        Engine.Later(() => ActionLeftRoom(new GP_RTM_Result { status = GP_GamesStatusCodes.STATUS_OK }));
    }

    public void RoomInit() { currentRoom = new GP_RTM_Room(); }

    /// <summary>No peer device receives it: what is sent stays here.</summary>
    public void SendDataToAll(byte[] data, GP_RTM_PackageType type) { sent.Add(data); }

    /// <summary>A test's own call: a peer takes a seat in the open room, which then starts.</summary>
    public void Seat(GP_Participant peer)
    {
        currentRoom.participants.Add(peer);
        currentRoom.status = GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE;
        Engine.Later(() => { ActionPeersConnected(new[] { peer.id }); ActionRoomUpdated(currentRoom); });
    }

    /// <summary>A test's own call: a participant leaves the room (the local player's id: this device drops out).</summary>
    public void Leave(string participantId)
    {
        currentRoom.participants.RemoveAll(p => p.id == participantId);
        Engine.Later(() => ActionPeersDisconnected(new[] { participantId }));
    }

    /// <summary>A package arriving from a peer.</summary>
    public void Receive(GP_RTM_Network_Package package)
    {
        try { ActionDataRecieved(package); }
        catch (Exception e) { Debug.LogException(e); }
    }
}

public enum GK_PlayerConnectionState { Undefined, Connected, Disconnected }
public enum GK_MatchType { Hosted }
public class GK_Player { public string DisplayName = ""; public Texture2D BigPhoto; }
public class GK_Invite { }
public class GK_RTM_Match { }
public class GK_RTM_MatchStartedResult { public bool IsSucceeded; }
public class GK_UserPhotoLoadResult { public bool IsSucceeded; }

public class GameCenter_RTM : SA.Common.Pattern.Singleton<GameCenter_RTM>
{
    /// <summary>
    /// Only logs. No Game Center matchmaking screen opens and no match-started result follows.
    /// </summary>
    public void StartMatchWithInvite(GK_Invite invite) { Debug.Log("Game Center: no match on this device"); }
    public void FindMatchWithNativeUI(int minPlayers, int maxPlayers, string message, string[] playersToInvite) { Debug.Log("Game Center: no match on this device"); }
}

public static class GameCenterManager
{
    public static GK_Player Player = new GK_Player();
}
