// Stand-in for the NGUI interface kit: widgets, buttons with their click delegates, the touch
// device (UICamera) and tweens on unscaled time. Only the members the project calls. There is no
// renderer or atlas: a sprite's size is a blank placeholder's.
using System.Collections.Generic;
using UnityEngine;

public class UIRect : MonoBehaviour
{
    public float alpha = 1;
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISpriteData
{
    public int width;
    public int height;
}

public class UISprite : UIWidget
{
    public string spriteName;

    /// <summary>The atlas's sprite for spriteName: here a blank placeholder of one size (art).</summary>
    public UISpriteData GetAtlasSprite() { return new UISpriteData { width = 64, height = 64 }; }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIPanel : UIRect { }

public class UIRoot : MonoBehaviour
{
    public int minimumHeight = 320;
}

/// <summary>A method of a script, named; private ones too.</summary>
public class EventDelegate
{
    readonly MonoBehaviour target;
    readonly string methodName;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public void Execute() { Engine.Send(target, methodName); }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray()) d.Execute();
    }
}

public class UIButton : MonoBehaviour
{
    public static UIButton current;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string normalSprite;
    public string pressedSprite;

    void OnClick()
    {
        if (!enabled) return;
        UIButton previous = current;
        current = this;
        EventDelegate.Execute(onClick);
        current = previous;
    }
}

/// <summary>The touch device: it sends OnPress, OnDrag and OnClick to the touched object.</summary>
public static class UICamera
{
    public class MouseOrTouch
    {
        public Vector2 pos;
    }

    public static int currentTouchID = -1;
    public static MouseOrTouch currentTouch = new MouseOrTouch();

    /// <summary>
    /// Called by code, not by input; NGUI's UICamera is a component that raises these events from
    /// real touches and has no such methods.
    /// </summary>
    public static void Press(GameObject target, Vector2 position, bool pressed, int touchID = 0)
    {
        currentTouchID = touchID;
        currentTouch.pos = position;
        target.SendMessage("OnPress", pressed);
    }

    public static void Drag(GameObject target, Vector2 delta, int touchID = 0)
    {
        currentTouchID = touchID;
        currentTouch.pos += delta;
        target.SendMessage("OnDrag", delta);
    }

    public static void Click(GameObject target) { target.SendMessage("OnClick"); }
}

/// <summary>Moves a value from `from` to `to` over its duration on unscaled time while enabled.</summary>
public class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float duration = 1;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float factor;
    float sign = 1;

    void Update()
    {
        factor += sign * Time.unscaledDeltaTime / duration;
        if (style == Style.Loop && factor > 1) factor -= 1;
        else if (style == Style.PingPong && (factor > 1 || factor < 0)) {
            factor = factor > 1 ? 2 - factor : -factor;
            sign = -sign;
        }
        else if (style == Style.Once && factor >= 1) {
            factor = 1;
            Sample(1);
            enabled = false;
            EventDelegate.Execute(onFinished);
            return;
        }
        Sample(factor);
    }

    public void ResetToBeginning()
    {
        factor = 0;
        sign = 1;
        Sample(0);
    }

    public void PlayForward()
    {
        sign = 1;
        enabled = true;
    }

    public void AddOnFinished(EventDelegate del) { onFinished.Add(del); }

    protected virtual void Sample(float f) { }
}

public class TweenAlpha : UITweener
{
    public float from = 1;
    public float to = 1;

    public float value
    {
        get { return GetComponent<UIRect>().alpha; }
        set { GetComponent<UIRect>().alpha = value; }
    }

    protected override void Sample(float f) { value = Mathf.Lerp(from, to, f); }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    public Color value
    {
        get { return GetComponent<UIWidget>().color; }
        set { GetComponent<UIWidget>().color = value; }
    }

    protected override void Sample(float f) { value = Color.Lerp(from, to, f); }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void Sample(float f) { value = Vector3.Lerp(from, to, f); }
}

/// <summary>
/// Has no from or to and samples nothing, so it only runs its timer and onFinished; NGUI's
/// TweenTransform moves the object between two transforms.
/// </summary>
public class TweenTransform : UITweener { }
