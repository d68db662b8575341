using System.IO;
using UnityEngine;

/// <summary>Starts the game as the host does, on a fresh device: new saved data, English, online.</summary>
public static class Game
{
    public static void Start(string scene, string locale = "en_US", bool keepData = false)
    {
        if (!keepData)
            DeviceSettings.dataPath = Directory.CreateTempSubdirectory("game").FullName;
        DeviceSettings.locale = locale;
        DeviceSettings.online = true;
        // A new launch: the game's process-wide state starts over.
        GameDataBase.GetInstance().Initialize();
        Prefs.init = false;
        Common.mainUserInfo = null;
        Common.nowStageData = null;
        Common.userCountryCode = "none";
        NetworkManager.packetEventHandlers.Clear();
        Random.InitState(1);
        Debug.output = System.Environment.GetEnvironmentVariable("GAME_TEST_LOG") == null ? line => { } : System.Console.WriteLine;
        Host.Scenes.Start(scene);
    }

    /// <summary>From the intro to the lobby, as a new player outside Korea and the EU sees it.</summary>
    public static MainLobbyController ToLobby(bool keepData = false)
    {
        Start("Intro", keepData: keepData);
        Engine.Run(11f);
        return MainLobbyController._instance;
    }

    public static GameObject Find(string path) { return GameObject.Find(path); }

    public static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

    public static void Tap(string path, string method, params string[] args) { Host.Commands.Send(path, method, args); }
}
