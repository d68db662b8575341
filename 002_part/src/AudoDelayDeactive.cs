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
    /// Adds another pending call without cancelling the first. Unity also calls Reset in the
    /// editor.
    /// </summary>
    public void Reset()
    {
        Invoke("OnDeactive", lifeTime);
    }

    private void OnDeactive()
    {
        gameObject.SetActive(false);
    }
}
