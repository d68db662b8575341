using System.IO;
using UnityEngine;

/// <summary>Starts the game as the host does, on a fresh device: new saved data, English, online.</summary>
public static class Game
{
    public static void Start(string scene, string locale = "en_US")
    {
        DeviceSettings.dataPath = Directory.CreateTempSubdirectory("game").FullName;
        DeviceSettings.locale = locale;
        DeviceSettings.online = true;
        Debug.output = line => { };
        Host.Scenes.Start(scene);
    }
}
