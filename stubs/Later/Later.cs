// Stands in for the plug-ins' native side answering on a later frame (ads closing, stores
// answering). A plain stand-in helper: a hidden lasting GameObject whose coroutines run each
// answer on a later frame.
using System;
using System.Collections;
using UnityEngine;

namespace StandIns
{
    public class Later : MonoBehaviour
    {
        private static Later runner;

        /// <summary>
        /// Runs the action on the next frame.
        /// </summary>
        public static void Run(Action action)
        {
            Begin(NextFrame(action));
        }

        /// <summary>
        /// Runs the action on the next frame on which the internet is reachable, as an SDK that
        /// waits for its service does.
        /// </summary>
        public static void WhenReachable(Action action)
        {
            Begin(Reachable(action));
        }

        private static void Begin(IEnumerator routine)
        {
            if (runner == null)
            {
                var go = new GameObject { name = "StandInsLater" };
                DontDestroyOnLoad(go);
                runner = go.AddComponent<Later>();
            }
            runner.StartCoroutine(routine);
        }

        private static IEnumerator NextFrame(Action action)
        {
            yield return null;
            action();
        }

        private static IEnumerator Reachable(Action action)
        {
            do
            {
                yield return null;
            }
            while (Application.internetReachability == NetworkReachability.NotReachable);
            action();
        }
    }
}
