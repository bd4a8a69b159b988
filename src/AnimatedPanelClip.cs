/*
 * Keeps the z component of the baseClipRegion of the UIPanel on this object equal to clipX on
 * enable and every LateUpdate.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimatedPanelClip : MonoBehaviour
{
    public float clipX;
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
            // The region is a Vector4 value, so it is copied, changed and assigned back; the other
            // three components keep their current values.
            Vector4 vector = mPanel.baseClipRegion;
            vector.z = clipX;
            mPanel.baseClipRegion = vector;
        }
    }
}
