/*
 * Writes offsetX and offsetY into the assigned material's main texture offset on enable and every
 * LateUpdate, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimatedOffset : MonoBehaviour
{
    public float offsetX;
    public float offsetY;
    public Material material;

    protected void OnEnable()
    {
        LateUpdate();
    }

    protected void LateUpdate()
    {
        // With no material assigned, nothing is written.
        if (material != null)
        {
            material.mainTextureOffset = new Vector2(offsetX, offsetY);
        }
    }
}
