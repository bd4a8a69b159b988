/*
 * Sets the sibling UILabel once at Start to the template formatted with the application name used
 * in dialogs.
 */
using UnityEngine;

[RequireComponent(typeof (UILabel))]
public class ApplicationNameLabel : MonoBehaviour
{
    [LongString]
    [SerializeField] protected string template;

    [SerializeField] protected bool toUpper;

    protected void Start()
    {
        var label = GetComponent<UILabel>();
        var text = Configuration.Instance.applicationNameForDialogs;
        if (toUpper)
            text = text.ToUpper();

        // The name, upper-cased when toUpper is set, fills the template's {0}; later changes to
        // the name are not picked up.
        label.text = string.Format(template, text);
    }
}
