/*
 * A singleton component that owns the Facebook wrapper and starts connect and invite flows.
 * UniqueAwake turns support on and creates the wrapper only when an app id is configured; every
 * public entry point does nothing while support is off. Start, which relies on that wrapper,
 * fetches the popups and activates the app once per package, waiting for initialization if needed.
 * Connect and Invite each replace the previous action after calling its BreakConnections. They
 * then chain the new action with a step that reports its Prize through RequestFinished, and run
 * the chain.
 */
using System;
using UnityEngine;

public class FacebookManager : BaseGenericSingleton<FacebookManager>
{
    public bool supportFacebook;

    private ConnectAction connectAction;
    private IFacebookWrapper facebook;
    private InviteAction inviteAction;

    private PopupsManager.FacebookPopups popups;

    public event Action<long> RequestFinished;

    public bool Connected
    {
        // Requires support, an existing wrapper and an authenticated session.
        get { return supportFacebook && facebook != null && facebook.IsAuntificated; }
    }

    protected void Start()
    {
        if (supportFacebook)
        {
            popups = BaseGenericSingleton<PopupsManager>.Instance.facebookPopups;
            if (facebook.IsInitialized)
                ActivateApp();
            else
                facebook.Initialized += ActivateApp;
        }
    }

    public void Connect(string location, long connectPrize)
    {
        if (supportFacebook)
            Connect(connectPrize, location);
    }

    /// <summary>
    /// A private overload with the parameters swapped; the public Connect forwards to it.
    /// </summary>
    void Connect(long connectPrize, string location)
    {
        if (supportFacebook)
        {
            if (connectAction != null)
            {
                connectAction.BreakConnections();
            }
            connectAction = new ConnectAction(facebook, connectPrize, location);
            var functionality = new FunctionalityAction(
                () =>
                {
                    // The lambda reads the connectAction field when it runs, so it reports
                    // whichever action the field holds at that moment.
                    ProcessPrizes(connectAction);
                });
            var connectMulty = new LinearMultyAction(new ExecutingAction[] { connectAction, functionality });
            connectMulty.Execute();
        }
    }

    public void Invite(string location)
    {
        if (supportFacebook)
        {
            // Both prizes come from the maximum bet: MaxBet 1000 gives a connect prize of 20000
            // and 5000 per invited user.
            var bet = GameContext.GameLogic.Bet.MaxBet;
            var connectPrize = bet * 20;
            var userPrize = bet * 5;
            Invite(connectPrize, userPrize, location, "FREE COINS");
        }
    }

    public void Invite(long connectPrize, long prizeForUser, string location, string prizeText = "FREE COINS")
    {
        if (supportFacebook)
        {
            if (inviteAction != null)
            {
                inviteAction.BreakConnections();
            }
            inviteAction = new InviteAction(facebook, popups,
                prizeForUser, connectPrize, location, prizeText);
            var functionality = new FunctionalityAction(
                () =>
                {
                    ProcessPrizes(inviteAction);
                });
            var inviteMulty = new LinearMultyAction(new ExecutingAction[] { inviteAction, functionality });
            inviteMulty.Execute();
        }
    }

    public void Logout()
    {
        if (supportFacebook)
            facebook.Logout();
    }

    private void ActivateApp()
    {
        string packageId = RaldanoBridge.GetPackageName();
        string key = "FacebookActivateApp" + packageId;
        // The flag key includes the package name and is persisted, so activation happens only on
        // the first run for each package.
        if (PersistenceManager.GetInt(key, 0) == 0)
        {
            facebook.ActivateApp();
            PersistenceManager.SetInt(key, 1);
            PersistenceManager.Save();
        }
    }

    protected override void UniqueAwake()
    {
        base.UniqueAwake();
        // With no app id, this method creates no wrapper and leaves supportFacebook as it is.
        if (!string.IsNullOrEmpty(FBSettings.AppId))
        {
            supportFacebook = true;
            facebook = new FacebookWrapper();
        }
    }

    private void OnRequestFinished(long obj)
    {
        var handler = RequestFinished;
        if (handler != null)
            handler(obj);
    }

    private void ProcessPrizes(PrizeAction action)
    {
        // The action's BreakConnections is called before its Prize is published to listeners.
        action.BreakConnections();
        OnRequestFinished(action.Prize);
    }
}
