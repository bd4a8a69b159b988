using System;

/// <summary>
/// What FacebookManager, ConnectAction and InviteAction use of the Facebook wrapper.
/// </summary>
public interface IFacebookWrapper
{
    event Action Initialized;

    event Action<int> Invited;

    event Action<string> InviteFailed;

    event Action<string> LoginFailed;

    event Action LoginSucceed;

    bool IsAuntificated { get; }

    bool IsInitialized { get; }

    bool WasFacebookLogin { get; }

    void ActivateApp();

    string[] GetExcludeIds();

    void Invite(string title, string message);

    void Login();

    void Logout();
}
