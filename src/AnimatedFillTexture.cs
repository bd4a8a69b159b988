/*
 * Every LateUpdate, and also in edit mode, copies fillAmount onto the UITexture on the same
 * object, so an animated field drives the texture's fill.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimatedFillTexture : MonoBehaviour
{
    private UITexture texture;

    [Range(0f, 1f)]
    public float fillAmount = 1f;

    protected void OnEnable()
    {
        texture = GetComponent<UITexture>();
        LateUpdate();
    }

    protected void LateUpdate()
    {
        if (texture != null)
        {
            texture.fillAmount = fillAmount;
        }
    }
}
