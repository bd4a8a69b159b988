using System.Globalization;
using UnityEngine;

/// <summary>
/// A number label that counts from the shown value to a new target over a duration.
/// </summary>
public class Odometer : MonoBehaviour
{
    [SerializeField] protected float duration = 1f;
    [SerializeField] protected UILabel label;
    private long startValue;
    private float time;
    private long value;

    public long TargetValue { get; private set; }

    /// <summary>
    /// Shows the value at once.
    /// </summary>
    public void InitializeValue(long newValue)
    {
        value = newValue;
        TargetValue = newValue;
        SetLabel();
    }

    public void UpdateValue(long newValue)
    {
        startValue = value;
        TargetValue = newValue;
        time = 0f;
    }

    protected void Update()
    {
        if (value != TargetValue)
        {
            time += Time.deltaTime;
            value = startValue + (long)((TargetValue - startValue) * Mathf.Clamp01(time / duration));
            SetLabel();
        }
    }

    private void SetLabel()
    {
        label.text = value.ToString(CultureInfo.InvariantCulture);
    }
}
