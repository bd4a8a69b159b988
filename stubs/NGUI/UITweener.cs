// Stands in for NGUI (UITweener, TweenPosition, TweenScale, TweenColor): the plainest working stand-in.
// A tween moves its value from "from" to "to" over duration seconds on the frame loop; a Once tween
// then disables itself and runs onFinished, Loop and PingPong keep going.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong
    }

    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut
    }

    public Style style = Style.Once;
    public Method method = Method.Linear;
    public float duration = 1f;
    /// <summary>
    /// True: the tween runs in unscaled time, so Time.timeScale does not hold it.
    /// </summary>
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    /// <summary>
    /// How far along the tween is, 0 to 1, before easing.
    /// </summary>
    private float factor;
    private float direction = 1f;

    protected abstract void OnUpdate(float value);

    /// <summary>
    /// Starts (or restarts) the object's tween of type T from its current value: Style.Once,
    /// enabled; the component is added if missing.
    /// </summary>
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        var tween = go.GetComponent<T>();
        if (tween == null)
            tween = go.AddComponent<T>();
        tween.factor = 0f;
        tween.direction = 1f;
        tween.duration = duration;
        tween.style = Style.Once;
        tween.enabled = true;
        return tween;
    }

    private void Update()
    {
        var delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        factor += duration > 0f ? direction * delta / duration : direction;
        if (style == Style.Loop && factor > 1f)
        {
            factor -= (float)Math.Floor(factor);
        }
        else if (style == Style.PingPong && (factor > 1f || factor < 0f))
        {
            factor = factor > 1f ? 2f - factor : -factor;
            direction = -direction;
        }
        var finished = style == Style.Once && factor >= 1f;
        if (finished)
            factor = 1f;
        OnUpdate(Ease(factor));
        if (finished)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    private float Ease(float f)
    {
        switch (method)
        {
            case Method.EaseIn:
                return 1f - (float)Math.Cos(f * Math.PI / 2);
            case Method.EaseOut:
                return (float)Math.Sin(f * Math.PI / 2);
            case Method.EaseInOut:
                return f - (float)(Math.Sin(f * 2 * Math.PI) / (2 * Math.PI));
            default:
                return f;
        }
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float value)
    {
        transform.localPosition = Vector3.Lerp(from, to, value);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        var tween = Begin<TweenPosition>(go, duration);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        return tween;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float value)
    {
        transform.localScale = Vector3.Lerp(from, to, value);
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        var tween = Begin<TweenScale>(go, duration);
        tween.from = go.transform.localScale;
        tween.to = scale;
        return tween;
    }
}

/// <summary>
/// Tweens the color of the object's widget.
/// </summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float value)
    {
        var widget = GetComponent<UIWidget>();
        if (widget != null)
            widget.color = Color.Lerp(from, to, value);
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        var tween = Begin<TweenColor>(go, duration);
        var widget = go.GetComponent<UIWidget>();
        tween.from = widget != null ? widget.color : color;
        tween.to = color;
        return tween;
    }
}
