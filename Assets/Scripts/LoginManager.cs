using System.Collections;
using UnityEngine;

/// <summary>
/// Sign-in to the game services. LoginCheck reports back whether or not sign-in succeeded; the
/// caller checks the connection state.
/// </summary>
public class LoginManager : MonoBehaviour
{
    private static LoginManager _instance;

    public static LoginManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("LoginManager");
                _instance = go.AddComponent<LoginManager>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    public void Initialize()
    {
        UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
    }

    private void OnPlayerConnected()
    {
        SocialManager.Instance.UpdateAchievementDatas();
    }

    /// <summary>
    /// Shows the loading panel, signs in, then sends method to listener. With keepLoadingPanel the
    /// panel stays up for the listener's next step.
    /// </summary>
    public void LoginCheck(GameObject loadingPanel, GameObject listener, string method, bool keepLoadingPanel = false)
    {
        StartCoroutine(Login(loadingPanel, listener, method, keepLoadingPanel));
    }

    private IEnumerator Login(GameObject loadingPanel, GameObject listener, string method, bool keepLoadingPanel)
    {
        if (loadingPanel != null)
            loadingPanel.SetActive(true);

        if (UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED)
        {
            UM_GameServiceManager.Instance.Connect();
            while (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTING)
                yield return null;
        }

        if (loadingPanel != null && !keepLoadingPanel)
            loadingPanel.SetActive(false);
        if (listener != null)
            listener.SendMessage(method, SendMessageOptions.DontRequireReceiver);
    }
}
