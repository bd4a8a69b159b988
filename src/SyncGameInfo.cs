/*
 * Holds one game entry's icon and splash URLs along with their textures. Load starts a coroutine
 * on the given MonoBehaviour that fetches the icon first and then the splash. Each fetch is
 * skipped when its texture is already set. An empty URL or a download error puts the supplied
 * default texture in its place and sends an event. Dispose stops the coroutine and disposes both
 * downloads.
 */
using System;
using System.Collections;
using UnityEngine;

public class SyncGameInfo : IDisposable
{
    public string icon;
    public string name;
    public string splash;
    public Texture2D splashTexture;
    public Texture2D texture;

    private WWW iconWWW;
    private IEnumerator loadCoroutine;
    private WWW splashWWW;
    private MonoBehaviour contextBehaviour;

    public void Dispose()
    {
        // contextBehaviour is set in Load together with loadCoroutine, so the coroutine is only
        // stopped after Load has run.
        if (loadCoroutine != null)
            contextBehaviour.StopCoroutine(loadCoroutine);
        if (iconWWW != null)
            iconWWW.Dispose();
        if (splashWWW != null)
            splashWWW.Dispose();
    }

    public void Load(MonoBehaviour behaviour, Texture2D defaultTexture, Texture2D defaultSplash)
    {
        contextBehaviour = behaviour;
        loadCoroutine = LoadIconAndSplash(defaultTexture, defaultSplash);
        contextBehaviour.StartCoroutine(loadCoroutine);
    }

    private IEnumerator LoadIcon(Texture2D defaultTexture)
    {
        // An existing texture skips the download entirely.
        if (texture == null)
        {
            if (!string.IsNullOrEmpty(icon))
            {
                iconWWW = new WWW(icon);
                // Yielding the WWW suspends the coroutine until the download completes.
                yield return iconWWW;
                // A null error marks a successful download.
                if (iconWWW.error == null)
                {
                    texture = iconWWW.texture;
                }
                else
                {
                    texture = defaultTexture;
                    RaldanoBridge.SendEvent("Failed to load icon", 116L);
                }
            }
            else
            {
                texture = defaultTexture;
                RaldanoBridge.SendEvent("Icon is null or empty", 115L);
            }
        }
        // This is logged whether the icon was downloaded, defaulted or skipped.
        Logger.Log("Icon preload has been finished", "ADVERTIZER");
    }

    private IEnumerator LoadSplash(Texture2D defaultSplash)
    {
        if (splashTexture == null)
        {
            if (!string.IsNullOrEmpty(splash))
            {
                splashWWW = new WWW(splash);
                yield return splashWWW;
                if (splashWWW.error == null)
                {
                    splashTexture = splashWWW.texture;
                }
                else
                {
                    splashTexture = defaultSplash;
                    Logger.Log("Set default splash", "ADVERTIZER");
                    RaldanoBridge.SendEvent("Failed to load splash", 121L);
                }
            }
            else
            {
                // An empty splash URL sends the same event as a failed download, while the icon
                // path reports the two cases differently.
                splashTexture = defaultSplash;
                Logger.Log("Set default splash", "ADVERTIZER");
                RaldanoBridge.SendEvent("Failed to load splash", 121L);
            }
        }
        Logger.Log("Splash preload has been finished", "ADVERTIZER");
    }

    private IEnumerator LoadIconAndSplash(Texture2D defaultTexture, Texture2D defaultSplash)
    {
        // In a Unity coroutine, yielding a nested IEnumerator runs it to the end first, so the
        // splash load starts only after the icon load finishes.
        yield return LoadIcon(defaultTexture);
        yield return LoadSplash(defaultSplash);
        Logger.Log("Preload finished", "ADVERTIZER");
    }
}
