/*
 * Singleton whose only content is an inspector-assigned array of debug prefab strings.
 */
using UnityEngine;

public class DebugManager : BaseGenericSingleton<DebugManager>
{
    [SerializeField]
    protected string[] debugPrefabs;

}
