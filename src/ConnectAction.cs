/// <summary>
/// A chainable action that awards the connect prize only on a successful Facebook login made
/// through it. When online, it waits for the wrapper to initialize, then logs in if the user is not
/// authenticated. In every other outcome (offline, already authenticated, login failed) it passes
/// control to the next actions with Prize left unchanged. If the wrapper's persisted flag shows an
/// earlier login, the prize is set to zero but the login still runs. Each callback removes its own
/// subscriptions, so it fires at most once.
/// </summary>
public class ConnectAction : PrizeAction
{
    private readonly IFacebookWrapper facebook;
    private long prizeValue;
    private readonly string location;

    public ConnectAction(IFacebookWrapper facebook, long prize, string location)
    {
        this.facebook = facebook;
        prizeValue = prize;
        this.location = location;
    }

    public override void Execute()
    {
        if (UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable)
        {
            // Make is deferred until the wrapper raises Initialized.
            if (!facebook.IsInitialized)
                facebook.Initialized += Facebook_Initialized;
            else
                Make();
        }
        else
            InvokeNextActions();
    }

    private void Login()
    {
        facebook.LoginSucceed += Facebook_LoginSucceed;
        facebook.LoginFailed += Facebook_LoginFailed;
        facebook.Login();
    }

    private void Facebook_Initialized()
    {
        // The handler unsubscribes itself so a later initialization cannot run Make a second time.
        facebook.Initialized -= Facebook_Initialized;
        Make();
    }

    private void Facebook_LoginFailed(string error)
    {
        // Both login handlers are removed together, whichever fires, so the other one stays inert.
        facebook.LoginSucceed -= Facebook_LoginSucceed;
        facebook.LoginFailed -= Facebook_LoginFailed;
        RaldanoBridge.SendEvent(string.Format("facebook_connect_failed_{0}_{1}", location, error), 0L);
        InvokeNextActions();
    }

    private void Facebook_LoginSucceed()
    {
        facebook.LoginSucceed -= Facebook_LoginSucceed;
        facebook.LoginFailed -= Facebook_LoginFailed;
        // This is the only place Prize is set, so failed or skipped logins leave it at its initial
        // value.
        Prize = prizeValue;
        RaldanoBridge.SendEvent(string.Format("connect_{0}", location), 0L);
        InvokeNextActions();
    }

    private void Make()
    {
        if (!facebook.IsAuntificated)
        {
            if (!facebook.WasFacebookLogin)
                Login();
            else
            {
                // A device that has logged in before still goes through login, but earns nothing
                // for it.
                prizeValue = 0;
                Login();
            }
        }
        else
            InvokeNextActions();
    }
}
