using UnityEngine;

/// <summary>
/// The first instance to awake becomes Instance and runs UniqueAwake; a later duplicate destroys
/// its own game object.
/// </summary>
public class BaseGenericSingleton<T> : MonoBehaviour where T : BaseGenericSingleton<T>
{
    public static T Instance { get; private set; }

    protected void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = (T)this;
        UniqueAwake();
    }

    protected virtual void UniqueAwake()
    {
    }

    protected virtual void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
