using UnityEngine;

/// <summary>
/// The zone of a map gimmick, tagged MapGimmickBomb, that the zombies react to.
/// </summary>
public class MapGimmickObject : MonoBehaviour
{
    public MapGimmickController mapGimmickController;
}
