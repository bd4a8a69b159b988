/// <summary>
/// The Android store an AndroidPurchaseManager creates its AppStore for.
/// </summary>
public enum AndroidPlatform
{
    Google,
    Amazon,
}
