/*
 * Builds an ExecutingAction chain that loads only the bundles ResourcesManager still reports as
 * needed, and reports their combined progress. Each constructor gathers bundle names, either from
 * a list or from a scene's bundles plus its AssetBundleContainer, and filters them at construction
 * time. LoadAssetBundles then wraps a show-popup step, one CheckAssetBundleAction per bundle and a
 * hide-popup step into a LinearMultyAction. Execute and NextActions are forwarded to that inner
 * action.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class LoadAssetBundlesAction : ExecutingAction
{
    private readonly List<CheckAssetBundleAction> assetBundleActions = new List<CheckAssetBundleAction>();
    private bool allLoaded;
    private ExecutingAction executingAction;
    private readonly Popup popup;

    public LoadAssetBundlesAction(IEnumerable<string> assetBundles, ResourcesManager resourcesManager)
    {
        var neededloadAssetBundles = GetNeededAssetBundles(assetBundles, resourcesManager);
        LoadAssetBundles(neededloadAssetBundles, resourcesManager);
    }

    public LoadAssetBundlesAction(Slots.GameFlow.Game game, ResourcesManager resourcesManager)
    {
        var scene = game.Scene;
        var bundles = new List<string>(scene.GetAllAssetBundles());
        
        if (!string.IsNullOrEmpty(scene.AssetBundleContainer))
        {
            bundles.Add(scene.AssetBundleContainer);
        }

        var neededloadAssetBundles = GetNeededAssetBundles(bundles, resourcesManager);

        if (neededloadAssetBundles.Count > 0)
        {
            // Only the game constructor sets a popup, and only when at least one bundle needs
            // loading. popup is assigned before LoadAssetBundles builds the lambdas that read it.
            popup = BaseGenericSingleton<PopupsManager>.Instance.gameIsBeingDownloadedPopup;
        }

        LoadAssetBundles(neededloadAssetBundles, resourcesManager);
    }

    public LoadAssetBundlesAction(Slots.GameFlow.Scene scene, ResourcesManager resourcesManager)
    {
        var bundles = new List<string>(scene.GetAllAssetBundles());
        if (!string.IsNullOrEmpty(scene.AssetBundleContainer))
        {
            bundles.Add(scene.AssetBundleContainer);
        }

        var neededloadAssetBundles = GetNeededAssetBundles(bundles, resourcesManager);
        LoadAssetBundles(neededloadAssetBundles, resourcesManager);
    }

    /// <summary>
    /// Forwarding means actions chained here run after the hide-popup step.
    /// </summary>
    public override ExecutingAction[] NextActions
    {
        get
        {
            return executingAction.NextActions;
        }

        set
        {
            executingAction.NextActions = value;
        }
    }

    public float Progress
    {
        get
        {
            // allLoaded is set only when nothing needed loading, so progress reads 1 from the
            // start in that case.
            if (allLoaded)
            {
                return 1f;
            }

            if (assetBundleActions.Count == 0)
            {
                return 0f;
            }
            
            // Each bundle weighs equally: four bundles at 1, 1, 0.5 and 0 give 0.25 + 0.25 + 0.125
            // + 0 = 0.625.
            var progressPerBundle = 1f/assetBundleActions.Count;
            var totalProgress = 0f;
            
            foreach (var assetBundleAction in assetBundleActions)
            {
                totalProgress += assetBundleAction.Progress*progressPerBundle;
            }

            return totalProgress;
        }
    }

    public override void Execute()
    {
        executingAction.Execute();
    }

    private IList<string> GetNeededAssetBundles(IEnumerable<string> assetBundles, ResourcesManager resourcesManager)
    {
        List<string> result = new List<string>();
        
        foreach (string assetBundle in assetBundles)
        {
            // The check runs at construction, not at Execute, so a bundle loaded in between still
            // gets a step.
            if (resourcesManager.IsAssetBundleNeedToBeLoaded(assetBundle))
            {
                result.Add(assetBundle);
            }
        }

        return result;
    }

    private void LoadAssetBundles(IList<string> assetBundles, ResourcesManager resourcesManager)
    {
        var abCount = assetBundles.Count;
        if (abCount == 0)
        {
            allLoaded = true;
            executingAction = new FunctionalityAction(null);
        }
        else
        {
            // The capacity leaves room for the show and hide steps around the bundle steps.
            var actions = new List<ExecutingAction>(abCount + 2);
            
            actions.Add(new FunctionalityAction(() =>
            {
                if(popup != null)
                    popup.Show();
            }));
            
            for (int i = 0; i < abCount; i++)
            {
                var assetBundleName = assetBundles[i];
                var action = new CheckAssetBundleAction(assetBundleName, resourcesManager);
                actions.Add(action);
                assetBundleActions.Add(action);
            }

            actions.Add(new FunctionalityAction(() =>
            {
                if (popup != null)
                    popup.Hide();
            }));

            executingAction = new LinearMultyAction(actions.ToArray());
        }
    }
}
