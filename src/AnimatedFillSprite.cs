/*
 * Every LateUpdate, and also in edit mode, copies fillAmount onto the UISprite on the same object,
 * so an animated field drives the sprite's fill.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimatedFillSprite : MonoBehaviour
{
    private UISprite sprite;

    [Range(0f, 1f)]
    public float fillAmount = 1f;

    protected void OnEnable()
    {
        sprite = GetComponent<UISprite>();
        // The value is applied right away on enable so the sprite is correct before the first
        // frame.
        LateUpdate();
    }

    protected void LateUpdate()
    {
        if (sprite != null)
        {
            sprite.fillAmount = fillAmount;
        }
    }
}
