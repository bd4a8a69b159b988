// Stands in for Unity's engine (WWW, AssetBundle, AssetBundleRequest, Caching): the plainest working
// stand-in. The web is the folder Engine.CdnPath: http://HOST/PATH reads CdnPath/HOST/PATH. A request
// is done on the next frame. An asset bundle is JSON naming its prefabs, each with its children and
// components: {"prefabs": [{"name": "P", "active": true, "components": [{"type": "UIElement",
// "fields": {"id": "ok"}}], "children": [...]}]}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private readonly int startFrame;
        private readonly string failure;
        private byte[] data;
        private Texture2D image;
        private AssetBundle bundle;

        /// <summary>
        /// http(s) URLs read the CDN folder, any other (file://) the local file; a missing file gives
        /// the error "404 Not Found".
        /// </summary>
        public WWW(string url)
        {
            startFrame = Engine.FrameCount;
            var path = PathOf(url);
            if (File.Exists(path))
                data = File.ReadAllBytes(path);
            else
                failure = "404 Not Found";
        }

        private static string PathOf(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                return url;
            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                return Engine.CdnPath == null ? null : Path.Combine(Engine.CdnPath, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath.TrimStart('/')));
            return uri.IsFile ? uri.LocalPath : url;
        }

        /// <summary>
        /// The cached copy of this URL and version when there is one, else the URL, whose file is
        /// then cached.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            var cacheFile = Caching.FileOf(url, version);
            var cached = File.Exists(cacheFile);
            var www = new WWW(cached ? cacheFile : url);
            if (!cached && www.data != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                File.WriteAllBytes(cacheFile, www.data);
            }
            return www;
        }

        public bool isDone
        {
            get { return Engine.FrameCount > startFrame; }
        }

        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        public string error
        {
            get { return isDone ? failure : null; }
        }

        public byte[] bytes
        {
            get { return isDone ? data : null; }
        }

        public string text
        {
            get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>
        /// A blank placeholder when the file was found.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                if (image == null && bytes != null)
                    image = new Texture2D();
                return image;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && bytes != null)
                    bundle = new AssetBundle(text);
                return bundle;
            }
        }

        public void Dispose()
        {
            data = null;
        }
    }

    public sealed class AssetBundle : Object
    {
        private readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// Each prefab becomes a template GameObject, outside the live world, that Instantiate copies
        /// into it.
        /// </summary>
        internal AssetBundle(string json)
        {
            foreach (JObject node in (JArray)JObject.Parse(json)["prefabs"])
            {
                var prefab = Build(node, null);
                prefabs[prefab.name] = prefab;
            }
        }

        public Object Load(string name)
        {
            GameObject prefab;
            return prefabs.TryGetValue(name, out prefab) ? prefab : null;
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            var asset = Load(name);
            return new AssetBundleRequest(type.IsInstanceOfType(asset) ? asset : null);
        }

        /// <summary>
        /// Drops the prefabs (with true, they are destroyed too); the bundle is then destroyed.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (var prefab in prefabs.Values)
                    Engine.DestroyNow(prefab);
            }
            prefabs.Clear();
            destroyed = true;
        }

        private static GameObject Build(JObject node, Transform parent)
        {
            var go = new GameObject((string)node["name"], true);
            if (parent != null)
                go.transform.parent = parent;
            if (node["active"] != null)
                go.SetActive((bool)node["active"]);
            foreach (JObject componentNode in node["components"] ?? new JArray())
            {
                var typeName = (string)componentNode["type"];
                var type = Engine.FindType(typeName, typeof(Component));
                if (type == null)
                {
                    Console.Error.WriteLine("AssetBundle: no component class named {0} (on {1}).", typeName, go.name);
                    continue;
                }
                var component = go.components.Find(c => c.GetType() == type) ?? go.AddComponent(type);
                foreach (var field in (JObject)componentNode["fields"] ?? new JObject())
                    SetMember(component, field.Key, field.Value);
            }
            foreach (JObject child in node["children"] ?? new JArray())
                Build(child, go.transform);
            return go;
        }

        private static void SetMember(Component component, string name, JToken value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = component.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, flags);
                if (field != null)
                {
                    field.SetValue(component, value.ToObject(field.FieldType));
                    return;
                }
                var property = type.GetProperty(name, flags);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(component, value.ToObject(property.PropertyType));
                    return;
                }
            }
            Console.Error.WriteLine("AssetBundle: {0} has no field {1}.", component.GetType().Name, name);
        }
    }

    public sealed class AssetBundleRequest : YieldInstruction
    {
        private readonly Object loaded;
        private readonly int startFrame;

        internal AssetBundleRequest(Object asset)
        {
            loaded = asset;
            startFrame = Engine.FrameCount;
        }

        public bool isDone
        {
            get { return Engine.FrameCount > startFrame; }
        }

        public Object asset
        {
            get { return isDone ? loaded : null; }
        }
    }

    /// <summary>
    /// The cache of WWW.LoadFromCacheOrDownload: the folder Cache under Engine.DataPath, one file a
    /// URL and version.
    /// </summary>
    public static class Caching
    {
        /// <summary>
        /// The room Unity's cache may take (4 GB).
        /// </summary>
        private const long MaximumAvailableDiskSpace = 4L * 1024 * 1024 * 1024;

        /// <summary>
        /// The cache is a folder, made when first written: it is ready at once.
        /// </summary>
        public static bool ready
        {
            get { return true; }
        }

        private static string Folder
        {
            get { return Path.Combine(Engine.DataPath, "Cache"); }
        }

        public static bool IsVersionCached(string url, int version)
        {
            return File.Exists(FileOf(url, version));
        }

        internal static string FileOf(string url, int version)
        {
            var name = new StringBuilder();
            foreach (var c in url)
                name.Append(char.IsLetterOrDigit(c) || c == '.' ? c : '_');
            return Path.Combine(Folder, name.ToString(), version.ToString());
        }

        /// <summary>
        /// The bytes of the files in the cache folder.
        /// </summary>
        public static long spaceOccupied
        {
            get
            {
                var folder = new DirectoryInfo(Folder);
                long total = 0;
                if (folder.Exists)
                {
                    foreach (var file in folder.GetFiles("*", SearchOption.AllDirectories))
                        total += file.Length;
                }
                return total;
            }
        }

        public static long spaceFree
        {
            get { return MaximumAvailableDiskSpace - spaceOccupied; }
        }
    }
}
