using System;
using UnityEngine;

/// <summary>
/// One asset bundle download: progress, error and, once done, the bundle. Disposing it frees the
/// request.
/// </summary>
public class Loader : IDisposable
{
    private readonly WWW www;

    public Loader(string url) : this(new WWW(url))
    {
    }

    public Loader(WWW www)
    {
        this.www = www;
    }

    public bool IsDone
    {
        get { return www.isDone; }
    }

    public string Error
    {
        get { return www.error; }
    }

    public float Progress
    {
        get { return www.progress; }
    }

    public AssetBundle AssetBundle
    {
        get { return www.assetBundle; }
    }

    public void Dispose()
    {
        www.Dispose();
    }
}
