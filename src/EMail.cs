using System;
using UnityEngine;

/// <summary>
/// Hands a mail to the device's mail client through a mailto: address.
/// </summary>
public static class EMail
{
    public static void Send(string body, string to, string subject)
    {
        var url = string.Format("mailto:{0}?subject={1}&body={2}", to,
            Uri.EscapeDataString(subject), Uri.EscapeDataString(body));
        Application.OpenURL(url);
    }
}
