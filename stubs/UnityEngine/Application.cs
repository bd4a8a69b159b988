// Stands in for Unity's engine (Application, NetworkReachability, Screen, SleepTimeout): the plainest
// working stand-in. The program runs as on the device, so isEditor is false.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        static Application()
        {
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static string persistentDataPath
        {
            get { return Engine.DataPath; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        /// <summary>
        /// Reachable unless set otherwise (a test may take the device offline).
        /// </summary>
        public static NetworkReachability internetReachability { get; set; }

        public static bool runInBackground { get; set; }

        public static void LoadLevel(string name)
        {
            Engine.LoadLevel(name);
        }

        public static void OpenURL(string url)
        {
            Console.Error.WriteLine("Application.OpenURL: " + url);
            Engine.OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            Engine.Quit();
        }
    }

    public static class Screen
    {
        static Screen()
        {
            sleepTimeout = SleepTimeout.SystemSetting;
        }

        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
