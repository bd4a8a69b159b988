/*
 * Wraps the doubler button. Clicks are re-raised as the Click event. IsEnabled toggles the button,
 * tints its child labels toward the button's default or disabled colour, and starts or stops a
 * pulsing scale tween. IsEnabled may be set before Start, while button is still null; Start
 * reapplies the stored state once the button and labels are found.
 */
using System;
using UnityEngine;

public class DoublerButtonController : MonoBehaviour
{
    private UIButton button;
    private Transform cachedTransform;
    private UILabel[] labels;
    private TweenScale tween;
    private bool isEnabled = true;

    public event Action Click;

    public Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
                cachedTransform = transform;
            return cachedTransform;
        }
    }

    public bool IsEnabled
    {
        get { return isEnabled; }
        set
        {
            isEnabled = value;
            Enable(isEnabled);
        }
    }

    protected void Start()
    {
        // Passing true includes inactive children, so hidden labels are tinted too.
        labels = GetComponentsInChildren<UILabel>(true);
        button = GetComponent<UIButton>();
        button.SetEventDelegate(OnButtonClick);
        Enable(IsEnabled);
    }

    protected void OnButtonClick()
    {
        var handler = Click;
        if (handler != null)
            handler();
    }

    private void Enable(bool enable)
    {
        if (button != null)
            button.isEnabled = enable;

        EnableLabels(enable);
        EnableScaleTween(enable);
    }

    private void EnableLabels(bool enable)
    {
        // The button and labels are both assigned in Start, so this check also skips tinting
        // labels before they are collected.
        if (button != null)
        {
            var buttonColor = enable ? button.defaultColor : button.disabledColor;
            foreach (var label in labels)
            {
                // Each label fades to the target colour over 0.15 seconds instead of switching at
                // once.
                TweenColor.Begin(label.gameObject, 0.15f, buttonColor);
            }    
        }
    }

    private void EnableScaleTween(bool enable)
    {
        if (enable)
        {
            // The scale swings back and forth between its current value and 1.1 times, one second
            // each way.
            tween = TweenScale.Begin(gameObject, 1, Vector3.one*1.1f);
            tween.style = UITweener.Style.PingPong;
        }
        else
        {
            // The scale is reset before the tween is disabled, so the button does not freeze
            // mid-pulse.
            CachedTransform.localScale = Vector3.one;
            if (tween != null)
                tween.enabled = false;
        }
    }
}
