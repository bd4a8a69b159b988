using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GameLogic;
using UnityEngine;

/// <summary>
/// Shows the coins a spin won flying to the balance: the total on its label for a while.
/// </summary>
public class CoinsAnimation : MonoBehaviour
{
    [SerializeField] protected float duration = 1f;
    [SerializeField] protected UILabel label;

    public void Show(List<GameTotalWinRecord> wins)
    {
        long total = 0;
        foreach (var win in wins)
            total += win.value;

        label.text = total.ToString(CultureInfo.InvariantCulture);
        AudioManager.PlaySound(Constants.Audio.FX_WIN);
        StopAllCoroutines();
        StartCoroutine(ShowLabel());
    }

    private IEnumerator ShowLabel()
    {
        label.gameObject.SetActive(true);
        yield return new WaitForSeconds(duration);
        label.gameObject.SetActive(false);
    }
}
