using System.Collections;
using UnityEngine;

/// <summary>
/// A gimmick on the map, set off once a run by a shot: a Bomb hurts the zombies in its zone and a
/// Stop halts them for stopTime. GimmickReset makes it ready again.
/// </summary>
public class MapGimmickController : MonoBehaviour
{
    public MapGimmickType gimmickType;
    public float stopTime = 3f;
    public float activeTime = 0.5f;
    public GameObject gimmickModel;
    public MapGimmickObject mapGimmickObject;

    public void GimmickReset()
    {
        gameObject.SetActive(true);
        gimmickModel.SetActive(true);
        mapGimmickObject.mapGimmickController = this;
        mapGimmickObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// A shot hits the gimmick: its zone is live for activeTime, then the gimmick is spent.
    /// </summary>
    public void OnHitGimmick()
    {
        if (!gimmickModel.activeSelf)
            return;
        StartCoroutine(SetOff());
    }

    private IEnumerator SetOff()
    {
        gimmickModel.SetActive(false);
        if (gimmickType == MapGimmickType.Bomb)
            SoundManager.Instance.PlaySFX("std_tnt_explosive");
        mapGimmickObject.gameObject.SetActive(true);
        yield return new WaitForSeconds(activeTime);
        mapGimmickObject.gameObject.SetActive(false);
    }
}
