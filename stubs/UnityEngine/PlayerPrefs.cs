// Stands in for Unity's engine (PlayerPrefs): the plainest working stand-in. The values live in the
// JSON file PlayerPrefs.json in Engine.DataPath: read at first use (and by Reload and Engine.Reset),
// written by Save and when the app quits, so a restart reads them back.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static Dictionary<string, object> values;
        /// <summary>
        /// The file's text as last read or written here (null: there was no file).
        /// </summary>
        private static string storedText;

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    Reload();
                return values;
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(Engine.DataPath, FileName); }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object value;
            return Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            var json = new JObject();
            foreach (var pair in Values)
                json[pair.Key] = new JValue(pair.Value);
            storedText = json.ToString();
            File.WriteAllText(FilePath, storedText);
        }

        /// <summary>
        /// Reads the file again, dropping values not saved, and tells whether the file changed since
        /// it was last read or written here.
        /// </summary>
        public static bool Reload()
        {
            var text = File.Exists(FilePath) ? File.ReadAllText(FilePath) : null;
            var changed = text != storedText;
            storedText = text;
            values = new Dictionary<string, object>();
            if (text != null)
            {
                foreach (var property in JObject.Parse(text).Properties())
                {
                    var value = property.Value;
                    if (value.Type == JTokenType.Integer)
                        values[property.Name] = value.Value<int>();
                    else if (value.Type == JTokenType.Float)
                        values[property.Name] = value.Value<float>();
                    else
                        values[property.Name] = value.Value<string>();
                }
            }
            return changed;
        }
    }
}
