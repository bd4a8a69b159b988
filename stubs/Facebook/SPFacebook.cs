// Stands in for the Android Native plug-in's SPFacebook.
// A plain stand-in: Init and Login always succeed, and an app request goes to the ids it names,
// or, when it names none, to one recipient made from the request's number. Each answer arrives on
// the next frame, as from the native dialogs.
using System;
using System.Collections;
using System.Collections.Generic;

public class SPFacebook : SA_Singleton<SPFacebook>
{
    private int requestCount;

    public event Action OnInitCompleteAction;

    public event Action<FBResult> OnAuthCompleteAction;

    public event Action<FBAppRequestResult> OnAppRequestCompleteAction;

    public bool IsLoggedIn { get; private set; }

    public void Init()
    {
        StartCoroutine(NextFrame(() =>
        {
            var handler = OnInitCompleteAction;
            if (handler != null) handler();
        }));
    }

    public void Login()
    {
        StartCoroutine(NextFrame(() =>
        {
            IsLoggedIn = true;
            var handler = OnAuthCompleteAction;
            if (handler != null) handler(new FBResult(null));
        }));
    }

    public void Logout()
    {
        IsLoggedIn = false;
    }

    public void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
        int? maxRecipients = null, string data = "", string title = "")
    {
        requestCount++;
        var number = requestCount;
        StartCoroutine(NextFrame(() =>
        {
            FBAppRequestResult result;
            if (!IsLoggedIn)
            {
                result = new FBAppRequestResult(new FBResult("not logged in"), new List<string>());
            }
            else
            {
                var recipients = new List<string>(to ?? new[] { "recipient_" + number });
                Logger.LogFormat("App request \"{0}\" ({1}) sent to {2}", "FACEBOOK", title, message, string.Join(", ", recipients));
                result = new FBAppRequestResult(new FBResult(null), recipients);
            }
            var handler = OnAppRequestCompleteAction;
            if (handler != null) handler(result);
        }));
    }

    private static IEnumerator NextFrame(Action action)
    {
        yield return null;
        action();
    }
}
