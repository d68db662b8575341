// Stand-in for the NGUI user-interface plug-in: widgets keep what the game sets on them, the grid
// lays its children out, buttons hold their click delegates and tweens play over time. Written from
// how the game calls them; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public string spriteName = "";
    public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
}

public class UIRoot : MonoBehaviour
{
    public bool fitWidth;
    public bool fitHeight = true;
}

public class UIAnchor : MonoBehaviour
{
    public Vector2 pixelOffset;
}

/// <summary>Lays its children out in a row, ordered by name.</summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public bool repositionNow;

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        foreach (Transform child in transform) if (child.gameObject.activeSelf) list.Add(child);
        return list.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
    }

    public Transform GetChild(int index) { return GetChildList()[index]; }

    // Leaves the child where it is, as it lays out the rest without it; the caller destroys it.
    public bool RemoveChild(Transform child)
    {
        List<Transform> list = GetChildList();
        bool removed = list.Remove(child);
        Place(list);
        return removed;
    }

    public void Reposition()
    {
        repositionNow = false;
        Place(GetChildList());
    }

    void Place(List<Transform> list)
    {
        for (int i = 0; i < list.Count; i++) list[i].localPosition = new Vector3(i * cellWidth, 0, 0);
    }

    void Update() { if (repositionNow) Reposition(); }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();
    public OnDragNotification onDragFinishedCustom;
    public Vector2 dragAmount;

    public void ResetPosition() { dragAmount = Vector2.zero; transform.localPosition = Vector3.zero; }
    /// <summary>Scrolls to a share of the content's width: 0 shows its first child, 1 its last.</summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        dragAmount = new Vector2(x, y);
        float width = 0;
        foreach (Transform child in transform) width = Mathf.Max(width, child.localPosition.x);
        transform.localPosition = new Vector3(-x * width, transform.localPosition.y, 0);
        SpringPanel spring = GetComponent<SpringPanel>();
        if (spring != null) spring.target = transform.localPosition;
    }
}

/// <summary>Moves its object to the target; the game reads and sets the target to page.</summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target;

    void Update()
    {
        transform.localPosition = target;
        enabled = false;
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public void CenterOn(Transform child)
    {
        SpringPanel spring = GetComponent<SpringPanel>();
        spring.target = -child.localPosition;
        spring.enabled = true;
    }
}

public class EventDelegate
{
    public class Parameter
    {
        public object obj;
    }

    public MonoBehaviour target;
    public string methodName;
    public Parameter[] parameters = new Parameter[0];

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
        MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (method != null) parameters = method.GetParameters().Select(p => new Parameter()).ToArray();
    }

    public void Execute()
    {
        Engine.Call(target, methodName, parameters.Length > 0 ? parameters[0].obj : null, parameters.Length > 0);
    }
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>A tap on the button.</summary>
    public void OnClick()
    {
        foreach (EventDelegate d in onClick.ToList()) d.Execute();
    }
}

/// <summary>Plays from its start to its end over its duration, forward or backward.</summary>
public class UITweener : MonoBehaviour
{
    public float duration = 0.3f;
    public float factor;
    float direction = 1f;

    public void ResetToBeginning() { factor = direction > 0 ? 0f : 1f; Apply(factor); }
    public void PlayForward() { direction = 1f; enabled = true; }
    public void PlayReverse() { direction = -1f; enabled = true; }

    void Update()
    {
        factor = Mathf.Clamp01(factor + direction * Time.deltaTime / duration);
        Apply(factor);
        if (factor == (direction > 0 ? 1f : 0f)) enabled = false;
    }

    protected virtual void Apply(float value) { }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.zero;
    public Vector3 to = Vector3.one;
    protected override void Apply(float value) { transform.localScale = Vector3.Lerp(from, to, value); }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject child = UnityEngine.Object.Instantiate(prefab, parent.transform);
        child.layer = parent.layer;
        child.transform.localPosition = Vector3.zero;
        child.transform.localRotation = Quaternion.identity;
        child.transform.localScale = Vector3.one;
        return child;
    }

    public static Camera FindCameraForLayer(int layer)
    {
        return UnityEngine.Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.layer == layer);
    }
}

public static class NGUIMath
{
    /// <summary>0xRRGGBBAA to a colour.</summary>
    public static Color HexToColor(uint value)
    {
        return new Color((value >> 24 & 0xff) / 255f, (value >> 16 & 0xff) / 255f, (value >> 8 & 0xff) / 255f, (value & 0xff) / 255f);
    }
}
