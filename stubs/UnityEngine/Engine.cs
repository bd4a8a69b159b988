// Stands in for Unity's engine: the frame loop Unity itself would run, the plainest working stand-in.
// One frame: Start (before a behaviour's first Update), Update, coroutines, LateUpdate, then the
// objects destroyed during the frame. Game time steps by a fixed 1/30 s scaled by Time.timeScale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private const float FrameTime = 1f / 30f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<Tuple<Type, string>, MethodInfo> messages = new Dictionary<Tuple<Type, string>, MethodInfo>();
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        private static string dataPath;
        private static string cdnPath;

        /// <summary>
        /// Every URL Application.OpenURL was asked to open, oldest first.
        /// </summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        internal static int FrameCount;

        public static bool HasQuit { get; private set; }

        /// <summary>
        /// The live GameObjects (active or not), oldest first; a copy, so it may be kept while the
        /// world changes.
        /// </summary>
        public static IList<GameObject> Objects
        {
            get { return objects.ToArray(); }
        }

        /// <summary>
        /// Application.persistentDataPath: the PROGRAM_DATA_PATH environment variable, else the
        /// folder "data" beside the program. Created on first use.
        /// </summary>
        public static string DataPath
        {
            get
            {
                if (string.IsNullOrEmpty(dataPath))
                    dataPath = Environment.GetEnvironmentVariable("PROGRAM_DATA_PATH");
                if (string.IsNullOrEmpty(dataPath))
                    dataPath = Path.Combine(AppContext.BaseDirectory, "data");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }

        /// <summary>
        /// The web's stand-in: WWW reads http://HOST/PATH from CdnPath/HOST/PATH. The
        /// PROGRAM_CDN_PATH environment variable, else stubs/Cdn in the folder holding
        /// Program.csproj, found upwards from the program's folder (null when there is none).
        /// </summary>
        public static string CdnPath
        {
            get
            {
                if (string.IsNullOrEmpty(cdnPath))
                    cdnPath = Environment.GetEnvironmentVariable("PROGRAM_CDN_PATH");
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); string.IsNullOrEmpty(cdnPath) && dir != null; dir = dir.Parent)
                {
                    if (File.Exists(Path.Combine(dir.FullName, "Program.csproj")))
                        cdnPath = Path.Combine(dir.FullName, "stubs", "Cdn");
                }
                return cdnPath;
            }
            set { cdnPath = value; }
        }

        public static void Frame()
        {
            FrameCount++;
            Time.Advance(FrameTime);
            var live = objects.ToArray();

            foreach (var behaviour in Behaviours(live))
            {
                if (behaviour.started || !IsRunning(behaviour))
                    continue;
                behaviour.started = true;
                var routine = Send(behaviour, "Start") as IEnumerator;
                var mono = behaviour as MonoBehaviour;
                if (routine != null && mono != null)
                    mono.StartCoroutine(routine);
            }
            foreach (var behaviour in Behaviours(live))
            {
                if (behaviour.started && IsRunning(behaviour))
                    Send(behaviour, "Update");
            }
            foreach (var coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.IsReady())
                    coroutine.Resume();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var behaviour in Behaviours(live))
            {
                if (behaviour.started && IsRunning(behaviour))
                    Send(behaviour, "LateUpdate");
            }

            var dying = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (var target in dying)
                DestroyNow(target);
        }

        /// <summary>
        /// Runs frames until that much game time has passed, counted in unscaled 1/30-s steps, so a
        /// Time.timeScale of 0 can't hold it up.
        /// </summary>
        public static void Run(float seconds)
        {
            var frames = (int)Math.Ceiling(seconds / FrameTime - 0.0001);
            for (var i = 0; i < frames; i++)
                Frame();
        }

        /// <summary>
        /// The app goes to the background (true) or comes back (false): OnApplicationPause(paused)
        /// goes to every component that has it.
        /// </summary>
        public static void SetPaused(bool paused)
        {
            SendToAll("OnApplicationPause", paused);
        }

        /// <summary>
        /// Application.Quit: OnApplicationQuit goes to every component that has it, once, and
        /// PlayerPrefs is saved.
        /// </summary>
        public static void Quit()
        {
            if (HasQuit)
                return;
            HasQuit = true;
            SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static void RegisterScene(string name, Action builder)
        {
            scenes[name] = builder;
        }

        /// <summary>
        /// Destroys at once every root object not marked DontDestroyOnLoad (with its children),
        /// then calls the builder registered under that name.
        /// </summary>
        public static void LoadLevel(string name)
        {
            Action builder;
            if (!scenes.TryGetValue(name, out builder))
            {
                Console.Error.WriteLine("Level '{0}' couldn't be loaded because it has not been registered.", name);
                return;
            }
            foreach (var go in objects.ToArray())
            {
                if (!go.destroyed && ReferenceEquals(go.transform.parentTransform, null) && !go.dontDestroyOnLoad)
                    DestroyNow(go);
            }
            builder();
        }

        /// <summary>
        /// An empty world for tests: destroys everything at once (OnDisable and OnDestroy are
        /// sent), clears scenes, coroutines and opened URLs, sets the clocks back to 0 and the time
        /// scale to 1, and reloads PlayerPrefs from the current DataPath.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.destroyed && ReferenceEquals(go.transform.parentTransform, null))
                    DestroyNow(go);
            }
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            scenes.Clear();
            OpenedUrls.Clear();
            FrameCount = 0;
            Time.Reset();
            HasQuit = false;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            PlayerPrefs.Reload();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        private static IEnumerable<Behaviour> Behaviours(GameObject[] live)
        {
            foreach (var go in live)
            {
                foreach (var component in go.components.ToArray())
                {
                    var behaviour = component as Behaviour;
                    if (behaviour != null)
                        yield return behaviour;
                }
            }
        }

        private static bool IsRunning(Behaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.awoken && behaviour.enabledValue
                   && behaviour.owner.IsLive && behaviour.owner.activeInHierarchy;
        }

        /// <summary>
        /// Brings the object and its children up to date after a change of activity: Awake for
        /// behaviours first seen active, OnEnable/OnDisable as they come and go, and the coroutines
        /// of an inactive object stopped.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (!go.IsLive)
                return;
            foreach (var component in go.components.ToArray())
            {
                var behaviour = component as Behaviour;
                if (behaviour != null)
                    Refresh(behaviour);
            }
            foreach (var child in go.transform.children.ToArray())
                Refresh(child.gameObject);
        }

        internal static void Refresh(Behaviour behaviour)
        {
            var go = behaviour.owner;
            if (!go.IsLive || behaviour.destroyed)
                return;
            if (go.activeInHierarchy && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            UpdateEnabled(behaviour);
            if (!go.activeInHierarchy)
                StopCoroutines(behaviour as MonoBehaviour, null);
        }

        internal static void UpdateEnabled(Behaviour behaviour)
        {
            var go = behaviour.owner;
            var enable = behaviour.awoken && !behaviour.dying && !behaviour.destroyed && behaviour.enabledValue
                         && go.IsLive && go.activeInHierarchy;
            if (enable == behaviour.enableSent)
                return;
            behaviour.enableSent = enable;
            Send(behaviour, enable ? "OnEnable" : "OnDisable");
        }

        internal static void DestroyAtEndOfFrame(Object target)
        {
            if (!pendingDestroy.Contains(target))
                pendingDestroy.Add(target);
        }

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed)
                return;
            var go = target as GameObject;
            var component = target as Component;
            if (go != null)
            {
                var parent = go.transform.parentTransform;
                if (!ReferenceEquals(parent, null))
                    parent.children.Remove(go.transform);
                DestroyGameObject(go);
            }
            else if (component is Transform)
            {
                Console.Error.WriteLine("Destroying the transform component is not allowed.");
            }
            else if (component != null)
            {
                DestroyComponent(component);
                component.owner.components.RemoveAll(c => ReferenceEquals(c, component));
            }
            else
            {
                target.destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            foreach (var component in go.components.ToArray())
                DestroyComponent(component);
            foreach (var child in go.transform.children.ToArray())
                DestroyGameObject(child.gameObject);
            go.destroyed = true;
            objects.RemoveAll(o => ReferenceEquals(o, go));
        }

        private static void DestroyComponent(Component component)
        {
            var behaviour = component as Behaviour;
            if (behaviour != null)
            {
                behaviour.dying = true;
                UpdateEnabled(behaviour);
                if (behaviour.awoken)
                    Send(behaviour, "OnDestroy");
                StopCoroutines(behaviour as MonoBehaviour, null);
            }
            component.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        /// <summary>
        /// Stops the owner's coroutines: the one started with that IEnumerator or that is that
        /// Coroutine, or all of them when which is null.
        /// </summary>
        internal static void StopCoroutines(MonoBehaviour owner, object which)
        {
            foreach (var coroutine in coroutines)
            {
                if (ReferenceEquals(coroutine.owner, owner)
                    && (which == null || ReferenceEquals(which, coroutine) || ReferenceEquals(which, coroutine.routine)))
                    coroutine.done = true;
            }
        }

        private static void SendToAll(string message, params object[] args)
        {
            foreach (var go in objects.ToArray())
            {
                foreach (var component in go.components.ToArray())
                {
                    if (!component.destroyed)
                        Send(component, message, args);
                }
            }
        }

        /// <summary>
        /// Calls the named message (private, protected or public, declared here or in a base class)
        /// if the component has one; an exception is logged to standard error.
        /// </summary>
        internal static object Send(Component target, string message, params object[] args)
        {
            var method = FindMessage(target.GetType(), message, args.Length);
            if (method == null)
                return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
                return null;
            }
        }

        private static MethodInfo FindMessage(Type type, string message, int argumentCount)
        {
            var key = Tuple.Create(type, message);
            MethodInfo found;
            if (messages.TryGetValue(key, out found))
                return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; found == null && t != typeof(Component); t = t.BaseType)
            {
                foreach (var method in t.GetMethods(flags))
                {
                    if (method.Name == message && method.GetParameters().Length == argumentCount)
                    {
                        found = method;
                        break;
                    }
                }
            }
            messages[key] = found;
            return found;
        }

        internal static void LogException(Exception e)
        {
            Console.Error.WriteLine(e);
        }

        /// <summary>
        /// The type with that full name in the loaded assemblies, else (when baseType is given) the
        /// type with that simple name deriving from baseType.
        /// </summary>
        internal static Type FindType(string name, Type baseType)
        {
            var key = name + "|" + baseType;
            Type found;
            if (types.TryGetValue(key, out found))
                return found;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                var type = assembly.GetType(name);
                if (type != null && (baseType == null || baseType.IsAssignableFrom(type)))
                    found = type;
            }
            for (var i = 0; found == null && baseType != null && i < assemblies.Length; i++)
            {
                Type[] assemblyTypes;
                try
                {
                    assemblyTypes = assemblies[i].GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    assemblyTypes = e.Types;
                }
                foreach (var type in assemblyTypes)
                {
                    if (type != null && type.Name == name && baseType.IsAssignableFrom(type))
                        found = type;
                }
            }
            if (found != null)
                types[key] = found;
            return found;
        }
    }
}
