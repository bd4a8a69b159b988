/// <summary>
/// Makes sure one asset bundle is loaded: loads it when it still needs loading and finishes when
/// the manager reports it, with the manager's error if the load failed.
/// </summary>
public class CheckAssetBundleAction : ExecutingAction
{
    /// <summary>
    /// The bundle this action waits for; the manager's events report every bundle, so each handler
    /// compares against this name.
    /// </summary>
    private readonly string assetBundleName;
    private readonly ResourcesManager resourcesManager;

    public CheckAssetBundleAction(string assetBundleName, ResourcesManager resourcesManager)
    {
        this.assetBundleName = assetBundleName;
        this.resourcesManager = resourcesManager;
    }

    public bool Finished { get; private set; }

    public string Error { get; private set; }

    public float Progress { get; private set; }

    /// <summary>
    /// A bundle that is already loaded finishes at once, without subscribing. Otherwise both
    /// handlers are attached before LoadAssetBundle, so a report raised during that call is not
    /// missed.
    /// </summary>
    public override void Execute()
    {
        if (!resourcesManager.IsAssetBundleNeedToBeLoaded(assetBundleName))
        {
            Finish(null);
            return;
        }

        var manager = resourcesManager.assetsBundlesManager;
        manager.AssetBundleLoadProgress += Manager_AssetBundleLoadProgress;
        manager.AssetBundleLoaded += Manager_AssetBundleLoaded;
        manager.LoadAssetBundle(assetBundleName);
    }

    private void Manager_AssetBundleLoadProgress(object sender, LoadAssetBundleProgressEventArgs e)
    {
        if (e.AssetBundleName == assetBundleName)
        {
            Progress = e.Progress;
        }
    }

    private void Manager_AssetBundleLoaded(object sender, LoadAssetBundleEventArgs e)
    {
        if (e.AssetBundleName == assetBundleName)
        {
            // Both handlers are removed once this bundle loads, so later loads of other bundles no
            // longer reach this action.
            var manager = resourcesManager.assetsBundlesManager;
            manager.AssetBundleLoadProgress -= Manager_AssetBundleLoadProgress;
            manager.AssetBundleLoaded -= Manager_AssetBundleLoaded;
            Finish(e.Error);
        }
    }

    private void Finish(string error)
    {
        // Progress becomes 1 even on failure, and Finished is set before the next actions run, so
        // they find the result in place.
        Error = error;
        Progress = 1f;
        Finished = true;
        InvokeNextActions();
    }
}
