// Replacement for the NGUI plug-in: widgets as components holding the state the scripts set and read, grid layout, alpha tweens.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the widget, button, input, toggle, grid and tween state that scripts read and write, with
/// no drawing or touch input. Handlers are plain System.Action lists instead of NGUI's
/// EventDelegate lists, and each list is run over a copy, so a handler may add to or remove from
/// its list mid-run.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100, height = 100, depth;

    public override float alpha { get { return color.a; } set { color.a = value; } }
    /// <summary>
    /// Empty here, since nothing is drawn, whereas NGUI's SetDirty marks the widget's draw call for
    /// a rebuild.
    /// </summary>
    public virtual void SetDirty() { }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UIBasicSprite : UIWidget { }

public class UISprite : UIBasicSprite
{
    public string spriteName;
}

public class UI2DSprite : UIBasicSprite
{
    public Sprite sprite2D;
}

public class UIPanel : UIRect
{
    float mAlpha = 1f;
    public Vector2 clipOffset;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public void SetDirty() { }
}

public class UIButton : MonoBehaviour
{
    bool mEnabled = true;
    string mNormal;

    /// <summary>Off: the button ignores taps (its collider is switched off).</summary>
    public virtual bool isEnabled
    {
        get { return enabled && mEnabled; }
        set { mEnabled = value; Collider c = GetComponent<Collider>(); if (c != null) c.enabled = value; }
    }

    /// <summary>The sprite shown in the normal state; it is also put on the button's UISprite.</summary>
    public string normalSprite
    {
        get { return mNormal; }
        set { mNormal = value; UISprite s = GetComponent<UISprite>(); if (s != null) s.spriteName = value; }
    }
}

public class UIInput : MonoBehaviour
{
    string mValue = "";
    public List<System.Action> onChange = new List<System.Action>();

    public string value
    {
        get { return mValue; }
        set { if (mValue == value) return; mValue = value; foreach (System.Action a in onChange.ToArray()) a(); }
    }
}

public class UIPopupList : MonoBehaviour
{
    string mValue;
    public List<string> items = new List<string>();
    public List<System.Action> onChange = new List<System.Action>();

    public string value
    {
        get { return mValue; }
        set { if (mValue == value) return; mValue = value; foreach (System.Action a in onChange.ToArray()) a(); }
    }
}

public class UIProgressBar : MonoBehaviour
{
    float mValue;
    public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UIScrollView : MonoBehaviour { }

public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> list = new List<UIToggle>();
    /// <summary>The toggle whose onChange handlers are running.</summary>
    public static UIToggle current;

    public int group;
    public UIWidget activeSprite;
    public List<System.Action> onChange = new List<System.Action>();
    bool mValue;

    /// <summary>Setting it shows or hides activeSprite, turns the others of its group off and runs onChange.</summary>
    public bool value
    {
        get { return mValue; }
        set
        {
            if (mValue == value) return;
            mValue = value;
            if (value && group != 0)
                foreach (UIToggle t in list.ToArray())
                    if (t != this && t.group == group) t.value = false;
            if (activeSprite != null) activeSprite.alpha = value ? 1f : 0f;
            UIToggle previous = current;
            current = this;
            foreach (System.Action a in onChange.ToArray()) a();
            current = previous;
        }
    }

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }
    void OnClick() { if (enabled && (group == 0 || !mValue)) value = !mValue; }
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f, cellHeight = 200f;
    public int maxPerLine;
    /// <summary>Lay the children out on the grid's next Update.</summary>
    public bool repositionNow;

    void Start() { Reposition(); }
    void Update() { if (repositionNow) { repositionNow = false; Reposition(); } }

    /// <summary>Places the active children in order, row by row (or column by column), from the grid's origin.</summary>
    public virtual void Reposition()
    {
        int i = 0;
        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeSelf) continue;
            int a = maxPerLine > 0 ? i % maxPerLine : i, b = maxPerLine > 0 ? i / maxPerLine : 0;
            if (arrangement == Arrangement.Vertical) { int c = a; a = b; b = c; }
            t.localPosition = new Vector3(cellWidth * a, 0f - cellHeight * b, t.localPosition.z);
            i++;
        }
    }
}

public abstract class UITweener : MonoBehaviour
{
    public static UITweener current;

    public float duration = 1f;
    public List<System.Action> onFinished = new List<System.Action>();
    public GameObject eventReceiver;
    public string callWhenFinished;
    float factor, direction = 1f;

    public float tweenFactor { get { return factor; } set { factor = Mathf.Clamp01(value); Sample(factor); } }

    void Update()
    {
        // Moves linearly by deltaTime/duration each frame and stops at the end; for example, a
        // duration of 0.5 at 0.1 s per frame adds 0.2 a frame. NGUI's tweener also applies a start
        // delay, an animation curve and loop or ping-pong styles, none of which exist here.
        factor = Mathf.Clamp01(factor + (duration > 0f ? Time.deltaTime / duration : 1f) * direction);
        Sample(factor);
        if (direction > 0f ? factor < 1f : factor > 0f) return;
        enabled = false;
        UITweener previous = current;
        current = this;
        foreach (System.Action a in onFinished.ToArray()) a();
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
        current = previous;
    }

    public void Play(bool forward) { direction = forward ? 1f : -1f; enabled = true; }
    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }
    public void ResetToBeginning() { tweenFactor = direction > 0f ? 0f : 1f; }
    protected abstract void Sample(float f);
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;

    /// <summary>The alpha of the widget or panel on the same object.</summary>
    public float value
    {
        get { UIRect r = GetComponent<UIRect>(); return r != null ? r.alpha : 1f; }
        set { UIRect r = GetComponent<UIRect>(); if (r != null) r.alpha = value; }
    }

    protected override void Sample(float f) { value = from + (to - from) * f; }
}

public static class NGUITools
{
    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (; trans != null; trans = trans.parent)
        {
            T c = trans.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }

    /// <summary>The first camera that draws the layer: cameras here have no culling mask, so every enabled one does.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        foreach (Camera c in Object.FindObjectsOfType<Camera>())
            if (c.enabled) return c;
        return null;
    }
}
