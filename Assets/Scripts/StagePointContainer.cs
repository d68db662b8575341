using UnityEngine;

/// <summary>
/// A stage on the stage map: the lock, or the stage number and the medal won there.
/// </summary>
public class StagePointContainer : MonoBehaviour
{
    public StageData stageData;
    public GameObject lockObject;
    public UILabel stageNumberLabel;
    public UISprite medalSprite;

    public void SetStagePoint(StageData stageData, bool isLock, MedalType medalType)
    {
        this.stageData = stageData;
        RefrashStagePoint(isLock, medalType);
    }

    public void RefrashStagePoint(bool isLock, MedalType medalType)
    {
        lockObject.SetActive(isLock);
        stageNumberLabel.gameObject.SetActive(!isLock);
        stageNumberLabel.text = (stageData.index + 1).ToString();
        medalSprite.gameObject.SetActive(!isLock && medalType != MedalType.Size);
        medalSprite.spriteName = medalType == MedalType.Size ? string.Empty : medalType.ToString();
    }
}
