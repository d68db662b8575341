/*
 * Each time the object is enabled, it schedules itself to deactivate after delayTime seconds; a
 * delay of exactly zero schedules nothing.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using GameDataEditor;
using UnityEngine;
using Vectrosity;

public class AutoDeactive : MonoBehaviour
{
    #region Fields

    public float delayTime;

    #endregion

    #region Methods

    private void OnEnable()
    {
        if (delayTime == 0)
            return;

        Invoke("OnDeactive", delayTime);
    }

    private void OnDeactive()
    {
        gameObject.SetActive(false);
    }

    #endregion
}
