// Stands in for the Facebook SDK's FB class and FBSettings.
// A plain stand-in: there is no Facebook here, so the app activation is only logged.
using System;

public static class FB
{
    public static void ActivateApp()
    {
        Logger.Log("ActivateApp " + FBSettings.AppId, "FACEBOOK");
    }
}

public static class FBSettings
{
    private const string DefaultAppId = "stand-in-facebook-app";

    /// <summary>
    /// From the environment variable PROGRAM_FB_APP_ID; set it empty to run without Facebook.
    /// </summary>
    public static string AppId
    {
        get { return Environment.GetEnvironmentVariable("PROGRAM_FB_APP_ID") ?? DefaultAppId; }
    }
}
