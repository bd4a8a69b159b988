// Stands in for NGUI (NGUITools): the plainest working stand-in.
using UnityEngine;

public static class NGUITools
{
    /// <summary>
    /// A copy of the prefab, placed under parent at its origin with scale 1.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = (GameObject)Object.Instantiate(prefab);
        var t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localScale = Vector3.one;
        return go;
    }

    /// <summary>
    /// Tells the widgets under go that their parent changed, so they would find their panel again;
    /// nothing is drawn here and widgets keep no panel, so there is nothing to find.
    /// </summary>
    public static void MarkParentAsChanged(GameObject go)
    {
    }
}
