// Stands in for NGUI (UIPanel, UIButton, UISlider, UIInput): the plainest working stand-in.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public Vector4 baseClipRegion;
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
    public Color defaultColor = Color.white;
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>
    /// A click: runs onClick, only while the button is enabled and its component active and
    /// enabled.
    /// </summary>
    public void OnClick()
    {
        if (isEnabled && enabled && gameObject.activeInHierarchy)
            EventDelegate.Execute(onClick);
    }
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UIInput : MonoBehaviour
{
    public string value = string.Empty;
}
