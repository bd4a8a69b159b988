/*
 * Scrolls a label horizontally once per Show call. A TweenPosition moves it from x equal to 1.1
 * times the label width to the negative of that. IsShowing becomes true on Show and false when the
 * tween finishes, so callers can wait for one pass. Hide puts the line back at its start and hides
 * the label, but leaves IsShowing as it is.
 */
using UnityEngine;

public class RunningLine : MonoBehaviour
{

    [SerializeField] protected UILabel label;
    [SerializeField] protected float speed;
    private Transform cachedTransform;
    private EventDelegate finishEventDelegate;
    private TweenPosition tween;

    public Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
                cachedTransform = transform;
            return cachedTransform;
        }
    }

    public bool IsShowing { get; private set; }

    protected void Awake()
    {
        // A single delegate is created once so later Show calls can recognise it in the tween's
        // finish list.
        finishEventDelegate = new EventDelegate(OnHided);
    }

    public void Hide()
    {
        SetToStartPosition();
        label.enabled = false;
        if (tween != null)
            tween.enabled = false;
    }

    public void Show(string text)
    {
        IsShowing = true;
        label.enabled = true;
        label.text = text;

        SetToStartPosition();
        // Duration is distance over speed. A 200-wide label gives a width of 220 and a distance of
        // 440, so at speed 110 the pass takes 4 seconds.
        var duration = GetWidth()*2/speed;
        tween = TweenPosition.Begin(gameObject, duration, GetEndPosition());
        // The scroll follows Time.timeScale, so it pauses when the time scale is zero.
        tween.ignoreTimeScale = false;

        // The check keeps repeated Show calls from adding the finish callback to the tween more
        // than once.
        if (!tween.onFinished.Contains(finishEventDelegate))
            tween.onFinished.Add(finishEventDelegate);
    }

    private Vector3 GetEndPosition()
    {
        var x = GetWidth()*-1;
        var position = CachedTransform.localPosition;
        position.x = x;
        return position;
    }

    private Vector3 GetStartPosition()
    {
        var x = GetWidth();
        var position = CachedTransform.localPosition;
        position.x = x;
        return position;
    }

    private float GetWidth()
    {
        return label.width*1.1f;
    }

    private void OnHided()
    {
        IsShowing = false;
    }

    private void SetToStartPosition()
    {
        CachedTransform.localPosition = GetStartPosition();
    }
}
