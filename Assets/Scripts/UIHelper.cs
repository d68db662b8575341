using UnityEngine;

public static class UIHelper
{
    /// <summary>
    /// Restarts the object's tweens from their beginning and plays them forward; the children's
    /// too when includeChildren is set.
    /// </summary>
    public static void ResetForwardTweener(GameObject target, bool includeChildren)
    {
        foreach (UITweener tweener in Tweeners(target, includeChildren))
        {
            tweener.PlayForward();
            tweener.ResetToBeginning();
        }
    }

    /// <summary>
    /// Restarts the object's tweens from their end and plays them backward.
    /// </summary>
    public static void ResetReverseTweener(GameObject target, bool includeChildren)
    {
        foreach (UITweener tweener in Tweeners(target, includeChildren))
        {
            tweener.PlayReverse();
            tweener.ResetToBeginning();
        }
    }

    static UITweener[] Tweeners(GameObject target, bool includeChildren)
    {
        return includeChildren ? target.GetComponentsInChildren<UITweener>(true) : target.GetComponents<UITweener>();
    }

    /// <summary>
    /// Adds a click handler that calls methodName on target with parameter.
    /// </summary>
    public static void AddOnClickEventForNGUI(MonoBehaviour target, UIButton button, string methodName, Object parameter)
    {
        EventDelegate clickEvent = new EventDelegate(target, methodName);
        if (clickEvent.parameters.Length > 0)
            clickEvent.parameters[0].obj = parameter;
        button.onClick.Add(clickEvent);
    }
}
