using UnityEngine;

/// <summary>
/// The slot screen's background, with its own look in free spins.
/// </summary>
public class Background : MonoBehaviour
{
    [SerializeField] protected GameObject normalBackground;
    [SerializeField] protected GameObject freeSpinBackground;

    public void SetFreeSpinMode(bool freeSpin)
    {
        normalBackground.SetActive(!freeSpin);
        freeSpinBackground.SetActive(freeSpin);
    }
}
