/*
 * Shows level progress from the Diamonds model as a slider and a label, in either percentage or
 * value form. Each time the diamond value changes, UpdateView redraws the label and restarts an
 * idle timer. After timeAfterIdleToShowRunningLine seconds, the label hides and a running line
 * announcing the next level's threshold scrolls by. This repeats every
 * timeBetweenRunningLineRepeating seconds until the value changes again.
 */
using System;
using System.Collections;
using UnityEngine;

public class DiamondsProgressBar : MonoBehaviour
{
    [SerializeField] protected DiamondText format;
    [SerializeField] protected UILabel label;
    /// <summary>
    /// Starting at -1 makes the first UpdateView redraw for any non-negative diamond value.
    /// </summary>
    private long lastValue = -1L;

    [SerializeField] protected UISlider progressBar;
    [SerializeField] protected RunningLine runningLine;
    [SerializeField] protected float timeAfterIdleToShowRunningLine;
    [SerializeField] protected float timeBetweenRunningLineRepeating;
    private int diamondsForNextLevel;
    private Diamonds diamondsLogic;

    public void Initialize(Diamonds diamonds)
    {
        diamondsLogic = diamonds;
        UpdateView();
    }

    public void UpdateView()
    {
        if (lastValue != diamondsLogic.Value)
        {
            label.enabled = true;
            runningLine.Hide();
            // Stopping the previous Idle coroutine restarts the idle timer, so only one loop ever
            // drives the running line.
            StopAllCoroutines();
            UpdateLabelText();
            lastValue = diamondsLogic.Value;
            StartCoroutine(Idle());
        }
    }

    private IEnumerator Idle()
    {
        var startIdleTime = Time.time;
        while (Time.time - startIdleTime < timeAfterIdleToShowRunningLine)
            yield return null;

        while (true)
        {
            label.enabled = false;
            var line = string.Format("Next Level at [ffd000]{0}[-] Diamonds", FormatUtility.FormatWithMetricPrefix(diamondsLogic.NextLevelValue));

            runningLine.Show(line);
            // Waits for the running line's tween to report one complete pass before showing the
            // label again.
            while (runningLine.IsShowing)
                yield return null;

            label.enabled = true;
            yield return new WaitForSeconds(timeBetweenRunningLineRepeating);
        }
    }

    private void UpdateLabelText()
    {
        // LevelProgress is clamped to 0..1, so 0.4567 shows as 45.67% and anything above 1 shows
        // as 100.00%.
        var progress = Mathf.Clamp01((float) diamondsLogic.LevelProgress);
        progressBar.value = progress;
        switch (format)
        {
            case DiamondText.Percentage:
                label.text = (progress*100).ToString("0.00") + "%";
                break;
            case DiamondText.Value:
                label.text = string.Format("{0} [ffd000]/ {1}[-]", FormatUtility.FormatWithMetricPrefix(diamondsLogic.Value), FormatUtility.FormatWithMetricPrefix(diamondsLogic.NextLevelValue));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    #region Nested type: DiamondText

    public enum DiamondText
    {
        Percentage,
        Value
    }

    #endregion
}
