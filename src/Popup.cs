using System;
using UnityEngine;

/// <summary>
/// A window that shows by activating its game object and hides by deactivating it.
/// </summary>
public class Popup : MonoBehaviour
{
    public event Action Hided;

    public bool IsShowing { get; private set; }

    public virtual void Show()
    {
        IsShowing = true;
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        IsShowing = false;
        gameObject.SetActive(false);

        var handler = Hided;
        if (handler != null)
        {
            handler();
        }
    }
}
