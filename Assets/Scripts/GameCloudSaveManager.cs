using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Saves the player's profile to the game services' saved games.
/// </summary>
public class GameCloudSaveManager : MonoBehaviour
{
    private static GameCloudSaveManager _instance;

    public static GameCloudSaveManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("GameCloudSaveManager");
                _instance = go.AddComponent<GameCloudSaveManager>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Sends method to listener once saved: with the result text when withResult is set, with no
    /// argument otherwise.
    /// </summary>
    public void SaveToCloud(GameObject listener, string method, bool withResult)
    {
        StartCoroutine(Save(listener, method, withResult));
    }

    private IEnumerator Save(GameObject listener, string method, bool withResult)
    {
        Common.mainUserInfo.SetSaveDateTime(System.DateTime.UtcNow);
        Common.mainUserInfo.SaveData();
        byte[] data = Encoding.UTF8.GetBytes(Serializer.ObjectToStringSerialize(Common.mainUserInfo));
        UM_Result result = UM_GameServiceManager.Instance.SaveGame("UserInfo", data);
        yield return null;

        if (listener == null)
            yield break;
        if (withResult)
            listener.SendMessage(method, StringDatabase.GetString(result.IsSucceeded ? "UI_CloudSaveSuccess" : "UI_CloudSaveFail"), SendMessageOptions.DontRequireReceiver);
        else
            listener.SendMessage(method, SendMessageOptions.DontRequireReceiver);
    }
}
