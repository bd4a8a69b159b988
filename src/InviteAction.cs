using System;

/// <summary>
/// A chainable action that offers a reward for inviting friends. It runs only when the device is
/// online and no earlier invites are still inside the wrapper's exclusion window; otherwise it
/// passes control on at once. The offer popup is chosen by location. If the user accepts, an
/// authenticated user is invited directly; anyone else logs in first, which adds the login prize
/// unless the device logged in before. A successful invite adds count times prizeForUser to Prize,
/// shows a confirmation popup, and passes control on when that popup hides. Declining, a login
/// failure or an invite failure pass control on with whatever Prize has built up.
/// </summary>
public class InviteAction : PrizeAction
{
    private readonly IFacebookWrapper facebook;
    private readonly OfferPopup invitesOfferPopup;
    private readonly string location;
    private readonly long prizeForUser;
    private readonly string prizeText;
    /// <summary>
    /// Not readonly, because acceptance sets it to zero when the device has logged in before.
    /// </summary>
    private long prizeForLogin;
    private readonly PurchaseConfirmationPopup invitesConfirmationPopup;

    public InviteAction(IFacebookWrapper facebook, PopupsManager.FacebookPopups facebookPopups,
        long prizeForUser, long prizeForLogin,
        string location, string prizeText)
    {
        this.facebook = facebook;
        this.prizeForUser = prizeForUser;
        this.prizeForLogin = prizeForLogin;
        this.location = location;
        this.prizeText = prizeText;
        // location is assigned first, since GetOfferPopup switches on that field and throws for an
        // unknown location.
        invitesOfferPopup = GetOfferPopup(facebookPopups);
        invitesConfirmationPopup = facebookPopups.invitesConfirmationPopup;
    }

    public override void Execute()
    {
        if (CanInvite())
        {
            // Each offer handler removes both subscriptions, so only the first of Accepted or
            // Hided takes effect.
            invitesOfferPopup.Accepted += InvitesOfferPopup_Accepted;
            invitesOfferPopup.Hided += InvitesOfferPopup_Hided;
            invitesOfferPopup.Show(prizeForUser, location, prizeText);
        }
        else
            InvokeNextActions();
    }

    private void Facebok_InviteFailed(string error)
    {
        facebook.Invited -= Facebook_Invited;
        facebook.InviteFailed -= Facebok_InviteFailed;
        RaldanoBridge.SendEvent(string.Format("facebook_invite_failed_{0}_{1}", location, error), 0L);
        InvokeNextActions();
    }

    private void Facebook_Invited(int count)
    {
        facebook.Invited -= Facebook_Invited;
        facebook.InviteFailed -= Facebok_InviteFailed;
        RaldanoBridge.SendEvent(string.Format("invite_{0}", location), count);
        // Example: 3 friends at 5000 each add 15000; after a 20000 login prize, Prize becomes
        // 35000.
        Prize += count * prizeForUser;
        invitesConfirmationPopup.Hided += Popup_Hided;
        // The confirmation popup shows the running total, which includes any login prize.
        invitesConfirmationPopup.Show(Prize, string.Format("{0} FRIENDS INVITED", count));
    }

    private void Facebook_LoginFailed(string error)
    {
        facebook.LoginFailed -= Facebook_LoginFailed;
        facebook.LoginSucceed -= Facebook_LoginSucceed;
        RaldanoBridge.SendEvent(string.Format("facebook_connect_failed_{0}_{1}", location, error), 0L);
        InvokeNextActions();
    }

    private void Facebook_LoginSucceed()
    {
        facebook.LoginFailed -= Facebook_LoginFailed;
        facebook.LoginSucceed -= Facebook_LoginSucceed;
        RaldanoBridge.SendEvent(string.Format("connect_{0}", location), 0L);
        // The login prize is added before inviting, so it is kept even if the invite then fails.
        Prize += prizeForLogin;
        Invite();
    }

    private void InvitesOfferPopup_Accepted()
    {
        invitesOfferPopup.Accepted -= InvitesOfferPopup_Accepted;
        invitesOfferPopup.Hided -= InvitesOfferPopup_Hided;

        if (facebook.IsAuntificated)
            Invite();
        else
        {
            if (facebook.WasFacebookLogin)
                prizeForLogin = 0;
            facebook.LoginFailed += Facebook_LoginFailed;
            facebook.LoginSucceed += Facebook_LoginSucceed;
            facebook.Login();
        }
    }

    private void InvitesOfferPopup_Hided()
    {
        invitesOfferPopup.Accepted -= InvitesOfferPopup_Accepted;
        invitesOfferPopup.Hided -= InvitesOfferPopup_Hided;
        InvokeNextActions();
    }

    private void Popup_Hided()
    {
        invitesConfirmationPopup.Hided -= Popup_Hided;
        InvokeNextActions();
    }

    private bool CanInvite()
    {
        // GetExcludeIds also removes expired entries and may persist the change.
        return UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable &&
               facebook.GetExcludeIds().Length == 0;
    }

    private OfferPopup GetOfferPopup(PopupsManager.FacebookPopups popups)
    {
        switch (location)
        {
            // Only "dozer" uses its own popup; the other four listed locations share one.
            case "dozer":
                return popups.invitesOfferPopupDozer;
            case "ninja":
            case "start":
            case "buy_coins":
            case "out_of_coins":
                return popups.invitesOfferPopup;
        }
        throw new ArgumentOutOfRangeException();
    }

    private void Invite()
    {
        // With prizeForUser 5000, the title reads "1 Friend = 5000 Coins".
        var title = string.Format("1 Friend = {0} Coins", prizeForUser);
        var message = "Come play this great game!";
        facebook.Invited += Facebook_Invited;
        facebook.InviteFailed += Facebok_InviteFailed;
        facebook.Invite(title, message);
    }
}
