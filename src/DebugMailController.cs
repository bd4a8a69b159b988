/*
 * Debug panel: Show opens it, and Send hides it and mails the typed message plus Logger.GetText()
 * to the typed address, with "Log" as the third argument.
 */
using UnityEngine;

public class DebugMailController : MonoBehaviour
{
    [SerializeField]
    protected UIInput mail;
    [SerializeField]
    protected UIInput message;
    [SerializeField]
    protected GameObject view;

    public void Show()
    {
        view.SetActive(true);
    }


    public void Send()
    {
        view.SetActive(false);
        EMail.Send(message.value + Logger.GetText(),
                   mail.value,
                   "Log");
    }
}
