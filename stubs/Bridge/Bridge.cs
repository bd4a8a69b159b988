// Stands in for the app's native Android half, com.unitybridge.android.Bridge, which RaldanoBridge
// reaches through AndroidJavaClass. A plain stand-in: offer data comes from the project's own
// StaticOffersConfigurationProvider, readiness answers ready, config-like getters answer from the
// settings file bridge.json (or the file named by PROGRAM_BRIDGE_SETTINGS), and events are logged
// and kept in Events.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.unitybridge.android
{
    public static class Bridge
    {
        private const string LogChannel = "BRIDGE";

        public static readonly List<string> Events = new List<string>();

        private static readonly StaticOffersConfigurationProvider offers = new StaticOffersConfigurationProvider();
        private static JObject settings;
        private static string pushedGhcnf;

        public static int IsLightMode() { return (int)Setting("IsLightMode"); }
        public static int Is_SlotMode() { return (int)Setting("Is_SlotMode"); }
        public static string GetAdditionalConfig() { return Text(Setting("GetAdditionalConfig")); }
        public static string GetLocale() { return Text(Setting("GetLocale")); }
        public static string GetPackageName() { return Text(Setting("GetPackageName")); }
        public static string GetAdditionalSyncInfo() { return Text(Setting("GetAdditionalSyncInfo")); }
        public static string GetHCNF() { return Text(Setting("GetHCNF")); }
        public static string GetGHCNF() { return pushedGhcnf ?? Text(Setting("GetGHCNF")); }
        public static string GetUnorderedSync(string packageName) { return Text(Setting("GetUnorderedSync")[packageName]); }
        public static string GetSyncSlot(string packageName) { return Text(Setting("GetSyncSlot")[packageName]); }
        public static string GetAsset_URL(string assetName) { return Text(Setting("GetAsset_URL")[assetName]); }

        public static int IsHCNF_Ready() { return 1; }
        public static int IsSyncReady() { return 1; }
        public static int IsGTMReady() { return 1; }
        public static int IsSyncSlotAvailable() { return 1; }
        public static int IsNotificationSync() { return 1; }

        public static string GetOD_LC(string location) { return offers.GetOD_LC(location); }
        public static string GetOD_OITM(string offerId) { return offers.GetOfferData(offerId); }
        public static string GetOD_PFC() { return offers.GetPriceFlows(); }
        public static string GetOD_TC() { return offers.GetTiersConfig(); }
        public static string GetOD_PLC() { return offers.GetPriceLocalizations(); }
        public static string GetOD_OPLC() { return offers.GetOffersPool(); }

        public static void SendEvent(string eventName, long optInfo) { Record("SendEvent", eventName, optInfo); }
        public static void SendAF_Event(string eventName, string sumPaid) { Record("SendAF_Event", eventName, sumPaid); }
        public static void SendOfferEvent(string category, string gavent, string action, long converted) { Record("SendOfferEvent", category, gavent, action, converted); }
        public static void LevelTwoAcheved() { Record("LevelTwoAcheved"); }
        public static void LaunchPckg(string pckg) { Record("LaunchPckg", pckg); }
        public static void LaunchRater() { Record("LaunchRater"); }
        public static void LaunchSync() { Record("LaunchSync"); }
        public static void CacheAsset(string assetName, string assetUrl) { Record("CacheAsset", assetName, assetUrl); }
        public static void PreloadSync() { Record("PreloadSync"); }

        public static void PushGHCNF(string data)
        {
            pushedGhcnf = data;
            Record("PushGHCNF", data);
        }

        private static void Record(string method, params object[] args)
        {
            var line = string.Format("{0}({1})", method, string.Join(", ", args));
            Events.Add(line);
            Logger.Log(line, LogChannel);
        }

        /// <summary>
        /// A string setting is answered as it is; an object or array as its JSON text; a missing one
        /// as an empty string.
        /// </summary>
        private static string Text(JToken value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);
        }

        private static JToken Setting(string key)
        {
            if (settings == null)
            {
                settings = JObject.Parse(File.ReadAllText(SettingsPath()));
            }
            return settings[key];
        }

        private static string SettingsPath()
        {
            var path = Environment.GetEnvironmentVariable("PROGRAM_BRIDGE_SETTINGS");
            if (!string.IsNullOrEmpty(path))
            {
                return path;
            }
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "Program.csproj")))
                {
                    return Path.Combine(dir.FullName, "stubs", "Bridge", "bridge.json");
                }
            }
            throw new FileNotFoundException("bridge.json not found: set PROGRAM_BRIDGE_SETTINGS");
        }
    }
}
