using UnityEngine;

/// <summary>
/// A diamond flying to the level bar; the rate (the bet against the max bet) sets its size.
/// </summary>
public class DiamondsAnimation : MonoBehaviour
{
    [SerializeField] protected Animation animationComponent;

    public void Show(float rate)
    {
        transform.localScale = Vector3.one * rate;
        animationComponent.Play();
    }
}
