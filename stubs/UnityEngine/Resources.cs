// Stands in for Unity's engine (Resources, ScriptableObject, TextAsset): the plainest working stand-in.
// Resources.Load reads the folder Resources/ beside the program (src/Resources/, copied by
// Program.csproj): PATH.json holding {"type": "ClassName", "data": {...}} is a ScriptableObject of that
// class with its fields filled from data; any other PATH.EXT is a TextAsset.
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }

    public class TextAsset : Object
    {
        private readonly string content;

        public TextAsset(string text)
        {
            content = text;
        }

        public string text
        {
            get { return content; }
        }
    }

    public static class Resources
    {
        /// <summary>
        /// A new asset every call (nothing is cached); null when there is no such file.
        /// </summary>
        public static Object Load(string path)
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            var fileName = Path.GetFileName(path);
            if (!Directory.Exists(folder))
                return null;
            var files = Directory.GetFiles(folder, fileName + ".*");
            if (files.Length == 0)
                return null;
            Array.Sort(files, StringComparer.Ordinal);
            var text = File.ReadAllText(files[0]);

            var data = Path.GetExtension(files[0]) == ".json" ? ParseAssetData(text) : null;
            Object asset;
            if (data == null)
            {
                asset = new TextAsset(text);
            }
            else
            {
                var typeName = (string)data["type"];
                var type = Engine.FindType(typeName, typeof(ScriptableObject));
                if (type == null)
                {
                    Console.Error.WriteLine("Resources.Load({0}): no ScriptableObject class named {1}.", path, typeName);
                    return null;
                }
                asset = CreateAsset(type, data["data"] as JObject);
            }
            asset.name = fileName;
            return asset;
        }

        private static JObject ParseAssetData(string text)
        {
            JObject data;
            try
            {
                data = JToken.Parse(text) as JObject;
            }
            catch (JsonReaderException)
            {
                return null;
            }
            return data != null && data["type"] != null ? data : null;
        }

        /// <summary>
        /// Fills the public and [SerializeField] fields named in data; enums are read from their
        /// names, and a TextAsset field takes the resource path of another asset.
        /// </summary>
        private static ScriptableObject CreateAsset(Type type, JObject data)
        {
            var asset = ScriptableObject.CreateInstance(type);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; data != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (var field in t.GetFields(flags))
                {
                    JToken value;
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || !data.TryGetValue(field.Name, out value))
                        continue;
                    if (field.FieldType == typeof(TextAsset))
                        field.SetValue(asset, value.Type == JTokenType.Null ? null : Load((string)value) as TextAsset);
                    else
                        field.SetValue(asset, value.ToObject(field.FieldType));
                }
            }
            return asset;
        }
    }
}
