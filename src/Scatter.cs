using UnityEngine;

/// <summary>
/// The scatter card, which plays its own animation when it lands.
/// </summary>
public class Scatter : Card
{
    [SerializeField] protected Animation specialAnimation;

    public void ShowSpecialAnimation()
    {
        specialAnimation.Play();
    }
}
