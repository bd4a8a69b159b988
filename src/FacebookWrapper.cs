/*
 * Adapts the Facebook SDK singleton to IFacebookWrapper. The constructor subscribes to init, auth
 * and app-request callbacks, starts Init, and restores both the persisted login flag and the
 * invite history. Those callbacks set IsInitialized and IsAuntificated and raise the public
 * events. Each successful invite stores every recipient with a timestamp, saved as JSON.
 * GetExcludeIds drops entries older than twenty minutes and returns the ids still inside that
 * window; while any remain, InviteAction.CanInvite refuses new invites. Login and Invite clear
 * ApplicationManager.CanQuitOnPause, and the matching callback sets it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookWrapper : IFacebookWrapper
{
    /// <summary>
    /// One invited recipient id and the local time the request succeeded.
    /// </summary>
    public class InviteData
    {
        public string id;
        public DateTime time;
    };

    /// <summary>
    /// Loaded in the constructor and written back in full by SaveInviteData whenever it changes.
    /// </summary>
    public List<InviteData> invites;
    private const string FACEBOOK_LOGGIN_KEY = "WasFacebookLoggedIn";
    private readonly TimeSpan intervalForInvite;
    private readonly SPFacebook spFacebook;

    public FacebookWrapper()
    {
        inviteList = new List<object>();
        // The single entry is sent as the request filter list in Invite.
        inviteList.Add("app_non_users");
        invites = LoadInviteData();
        spFacebook = SA_Singleton<SPFacebook>.instance;
        // Handlers are attached before Init so that a completion arriving during Init is not
        // missed.
        spFacebook.OnInitCompleteAction += OnInit;
        spFacebook.OnAuthCompleteAction += OnAuth;
        spFacebook.OnAppRequestCompleteAction += OnAppRequest;
        spFacebook.Init();
        intervalForInvite = TimeSpan.FromMinutes(20);
        emptyArray = new string[0];
        // Any stored value above zero means a login succeeded on this device at some point.
        WasFacebookLogin = PersistenceManager.GetInt(FACEBOOK_LOGGIN_KEY, 0) > 0;
    }

    public event Action Initialized;
    public event Action<int> Invited;
    public event Action<string> InviteFailed;
    public event Action<string> LoginFailed;
    public event Action LoginSucceed;
    public bool IsAuntificated { get; private set; }
    public bool IsInitialized { get; private set; }
    public bool WasFacebookLogin { get; private set; }
    private string[] emptyArray;
    private List<object> inviteList;

    public void ActivateApp()
    {
        FB.ActivateApp();
    }

    /// <summary>
    /// Example: invites made 10 and 30 minutes ago. The 30-minute entry is removed and the list
    /// saved, and only the 10-minute id is returned.
    /// </summary>
    public string[] GetExcludeIds()
    {
        if (invites.Count > 0)
        {
            var list = new List<string>();
            var now = DateTime.Now;
            var needToSave = false;
            for (var i = 0; i < invites.Count; i++)
            {
                var invite = invites[i];
                var interval = now - invite.time;
                if (interval > intervalForInvite)
                {
                    invites.Remove(invite);
                    // Removing shifts the next entry into slot i, so the index steps back to avoid
                    // skipping it.
                    i--;
                    needToSave = true;
                }
                else
                    list.Add(invite.id);
            }
            if (needToSave)
                SaveInviteData();
            if (list.Count > 0)
                return list.ToArray();
        }
        // The same zero-length array is returned each time nothing remains, and callers test its
        // Length.
        return emptyArray;
    }

    public void Invite(string title, string message)
    {
        // Quitting on pause is blocked while the request dialog may pause the app; OnAppRequest
        // lifts the block.
        BaseGenericSingleton<ApplicationManager>.Instance.CanQuitOnPause = false;
        spFacebook.AppRequest(message, null, inviteList, null, null, string.Empty, title);
    }

    public void Login()
    {
        // OnAuth lifts this block on both success and failure.
        BaseGenericSingleton<ApplicationManager>.Instance.CanQuitOnPause = false;
        spFacebook.Login();
    }

    public void Logout()
    {
        // Logout only acts when a session exists, and it leaves WasFacebookLogin set.
        if (IsAuntificated)
        {
            spFacebook.Logout();
            IsAuntificated = false;
        }
    }

    private string GetInviteDataKey()
    {
        return "FacebookInvitesData";
    }

    private List<InviteData> LoadInviteData()
    {
        // With nothing stored, an empty list is returned.
        var str = PersistenceManager.GetString(GetInviteDataKey(), string.Empty);
        if (!string.IsNullOrEmpty(str))
        {
            var jsonSerializer = new JSONSerializer();
            var inviteDatas = jsonSerializer.Deserialize<List<InviteData>>(str);
            return inviteDatas;
        }
        return new List<InviteData>();
    }

    private void OnAppRequest(FBAppRequestResult result)
    {
        BaseGenericSingleton<ApplicationManager>.Instance.CanQuitOnPause = true;
        if (result.IsSucceeded)
        {
            var now = DateTime.Now;
            foreach (var id in result.Recipients)
            {
                // The whole batch shares one timestamp, so all of its recipients leave the
                // exclusion window together.
                invites.Add(new InviteData {id = id, time = now});
            }
            SaveInviteData();
            OnInvited(result.Recipients.Count);
        }
        else
            OnInviteFailed(result.Result.Error);
    }

    private void OnAuth(FBResult result)
    {
        BaseGenericSingleton<ApplicationManager>.Instance.CanQuitOnPause = true;
        // Success is judged by the SDK's logged-in state, not by the result object.
        if (spFacebook.IsLoggedIn)
        {
            IsAuntificated = true;
            // LoginSucceed handlers run before WasFacebookLogin is set and saved, so they still
            // see its earlier value.
            OnLoginSucceed();
            WasFacebookLogin = true;
            PersistenceManager.SetInt(FACEBOOK_LOGGIN_KEY, 1);
            PersistenceManager.Save();
        }
        else
            OnLoginFailed(result.Error);
    }

    private void OnInit()
    {
        // An existing session marks the wrapper authenticated without raising LoginSucceed.
        if (spFacebook.IsLoggedIn)
            IsAuntificated = true;
        IsInitialized = true;
        OnInitialized();
    }

    private void OnInitialized()
    {
        // Each raiser copies the delegate to a local first, so an unsubscribe between the check
        // and the call cannot make it null.
        var handler = Initialized;
        if (handler != null) handler();
    }

    private void OnInvited(int count)
    {
        var handler = Invited;
        if (handler != null) handler(count);
    }

    private void OnInviteFailed(string error)
    {
        var handler = InviteFailed;
        if (handler != null) handler(error);
    }

    private void OnLoginFailed(string error)
    {
        var handler = LoginFailed;
        if (handler != null) handler(error);
    }

    private void OnLoginSucceed()
    {
        var handler = LoginSucceed;
        if (handler != null) handler();
    }

    private void SaveInviteData()
    {
        var jsonSerializer = new JSONSerializer();
        var str = jsonSerializer.Serialize(invites);
        PersistenceManager.SetString(GetInviteDataKey(), str);
        PersistenceManager.Save();
    }
}
