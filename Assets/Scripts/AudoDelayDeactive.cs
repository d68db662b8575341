using CodeStage.AntiCheat.ObscuredTypes;
using GameDataEditor;
using UnityEngine;
using Vectrosity;

public class AudoDelayDeactive : MonoBehaviour
{
    public float lifeTime;

    private void Start()
    {
        Invoke("OnDeactive", lifeTime);
    }

    /// <summary>
    /// Cancels the pending call and starts the wait again. Unity also calls Reset in the editor.
    /// </summary>
    public void Reset()
    {
        CancelInvoke("OnDeactive");
        Invoke("OnDeactive", lifeTime);
    }

    private void OnDeactive()
    {
        gameObject.SetActive(false);
    }
}
