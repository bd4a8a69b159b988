using UnityEngine;

/// <summary>
/// A reel card showing one symbol; it comes from a CardsFactory and goes back to it when freed.
/// </summary>
public class Card : MonoBehaviour
{
    private Transform cachedTransform;

    public Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
                cachedTransform = transform;
            return cachedTransform;
        }
    }

    public CardsFactory Factory { get; set; }

    /// <summary>
    /// The symbol key the card shows.
    /// </summary>
    public int Key { get; set; }

    public void Free()
    {
        Factory.Free(this);
    }

    public void UpdatePanel()
    {
        NGUITools.MarkParentAsChanged(gameObject);
    }
}
