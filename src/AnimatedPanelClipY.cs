/*
 * Keeps the w component of the baseClipRegion of the UIPanel on this object equal to clipY on
 * enable and every LateUpdate.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimatedPanelClipY : MonoBehaviour
{
    public float clipY;
    private UIPanel mPanel;

    private void OnEnable()
    {
        mPanel = GetComponent<UIPanel>();
        LateUpdate();
    }

    private void LateUpdate()
    {
        if (mPanel != null)
        {
            // The region is a Vector4 value, so it is copied, changed and assigned back; x, y and
            // z are kept.
            Vector4 vector = mPanel.baseClipRegion;
            vector.w = clipY;
            mPanel.baseClipRegion = vector;
        }
    }
}
