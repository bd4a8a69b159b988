// Stands in for the Android Native plug-in's SA_Singleton<T>.
// A plain stand-in: the first use creates the one component on its own lasting GameObject.
using UnityEngine;

public class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T current;

    public static T instance
    {
        get
        {
            if (current == null)
            {
                var go = new GameObject { name = typeof(T).Name };
                DontDestroyOnLoad(go);
                current = go.AddComponent<T>();
            }
            return current;
        }
    }
}
