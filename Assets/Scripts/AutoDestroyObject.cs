/*
 * Destroys its own GameObject delayTime seconds after Start, scheduled once at startup.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using GameDataEditor;
using UnityEngine;
using Vectrosity;

public class AutoDestroyObject : MonoBehaviour
{
    public float delayTime;

    private void Start()
    {
        Destroy(gameObject, delayTime);
    }
}
