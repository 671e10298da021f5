// Stand-in for Unity's player loop (engine not on these machines). The host (stubs/Player, tests)
// boots a registered scene and calls Frame(): Start before a script's first Update, then Update,
// coroutines, LateUpdate, the cameras' OnPreRender/OnPostRender, and the end-of-frame Destroy.
// Every exception thrown by a callback is printed and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<Transform> roots = new List<Transform>();
        static readonly List<Transform> prefabRoots = new List<Transform>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int order;
        /// <summary>True while a scene is built or a hierarchy cloned: callbacks wait until it is complete.</summary>
        internal static int loading;
        internal static string pendingScene;
        internal static AsyncOperation pendingOperation;

        /// <summary>How many exceptions have been printed since the last Reset.</summary>
        public static int exceptions;
        /// <summary>Set by Application.Quit.</summary>
        public static bool quitRequested;
        /// <summary>Name of the scene last loaded.</summary>
        public static string activeScene;

        public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

        /// <summary>Clears every object and setting, as a new start of the app does, then loads the scene.</summary>
        public static void Boot(string firstScene)
        {
            // The culture is forced to invariant for every thread here, while a Unity player keeps
            // the culture of the device.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            sceneObjects.Clear();
            roots.Clear();
            prefabRoots.Clear();
            components.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            pendingScene = null;
            pendingOperation = null;
            exceptions = 0;
            quitRequested = false;
            Time.time = Time.unscaledTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Input.Reset();
            Resources.Reset();
            PlayerPrefs.Load();
            Screen.orientation = ScreenOrientation.Portrait;
            TouchScreenKeyboard.active = null;
            LoadScene(firstScene);
        }

        internal static void LoadScene(string name)
        {
            foreach (Transform root in roots.ToArray()) DestroyNow(root.gameObject_);
            loading++;
            try
            {
                scenes[name]();
            }
            finally
            {
                loading--;
            }
            activeScene = name;
            foreach (Transform root in roots.ToArray()) ActivateTree(root.gameObject_);
        }

        public static void Frame()
        {
            // Time moves by a fixed step each frame, scaled by timeScale for Time.time, while
            // Unity measures the real time between frames.
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Time.unscaledTime += Time.step;
            Input.BeginFrame();
            SceneManager.Advance();
            StartPass();
            // This loop runs no FixedUpdate, physics step or OnGUI, unlike Unity's player loop.
            foreach (Component c in components.ToArray()) Send(c, "Update", true);
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.finished) coroutines.Remove(co);
                else if (co.Ready()) co.Step();
            }
            foreach (Component c in components.ToArray()) Send(c, "LateUpdate", true);
            foreach (Component c in components.ToArray())
            {
                // Nothing is rendered in this stub; the camera's scripts only receive OnPreRender
                // and OnPostRender one after the other.
                if (c is Camera cam && cam.isActiveAndEnabled)
                {
                    foreach (Component s in c.gameObject_.components.ToArray()) Send(s, "OnPreRender", true);
                    foreach (Component s in c.gameObject_.components.ToArray()) Send(s, "OnPostRender", true);
                }
            }
            while (destroyQueue.Count > 0)
            {
                Object[] queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in queue) DestroyNow(o);
            }
            Input.EndFrame();
        }

        static void StartPass()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Component c in components.ToArray())
                {
                    if (c is Behaviour b && b.awoken && !b.started && b.enabled && !b.destroyed && b.gameObject_.activeInHierarchy)
                    {
                        b.started = true;
                        any = true;
                        Call(b, "Start");
                    }
                }
            }
        }

        static void Send(Component c, string message, bool needsStart)
        {
            if (c is Behaviour b && !b.destroyed && b.enabled && (!needsStart || b.started) && b.gameObject_.activeInHierarchy) Call(b, message);
        }

        /// <summary>Calls a script message such as "Awake" if the class declares it; a returned IEnumerator runs as a coroutine.</summary>
        internal static void Call(Behaviour b, string message)
        {
            MethodInfo m = Find(b.GetType(), message);
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, null);
                if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static MethodInfo Find(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            messages[(type, message)] = m;
            return m;
        }

        internal static void Register(GameObject go, Transform t)
        {
            sceneObjects.Add(go);
            roots.Add(t);
            t.order = order++;
            components.Add(t);
        }

        internal static List<Transform> RootList(Transform t) { return t.gameObject_.inScene ? roots : prefabRoots; }

        internal static void ComponentAdded(Component c)
        {
            c.order = order++;
            if (!c.gameObject_.inScene) return;
            components.Add(c);
            if (loading == 0 && c is Behaviour b && c.gameObject_.activeInHierarchy) Enable(b);
        }

        internal static void ReplaceComponent(Component old, Component now)
        {
            now.order = old.order;
            int i = components.IndexOf(old);
            if (i >= 0) components[i] = now;
            List<Transform> list = RootList((Transform)now);
            i = list.IndexOf((Transform)old);
            if (i >= 0) list[i] = (Transform)now;
        }

        /// <summary>Moves a hierarchy out of the scene: it becomes a prefab that Instantiate copies.</summary>
        internal static void MakePrefab(GameObject go)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject_.inScene = false;
                sceneObjects.Remove(t.gameObject_);
                foreach (Component c in t.gameObject_.components) components.Remove(c);
            }
            roots.Remove(go.transform);
            if (go.transform.parentInternal == null) prefabRoots.Add(go.transform);
        }

        static void Enable(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.enableCalled && !b.destroyed && b.gameObject_.activeInHierarchy)
            {
                b.enableCalled = true;
                Call(b, "OnEnable");
            }
        }

        static void Disable(Behaviour b)
        {
            if (b.enableCalled)
            {
                b.enableCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!go.inScene || loading > 0 || wasActive == now) return;
            if (now) ActivateTree(go);
            else DeactivateTree(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject_.inScene || loading > 0 || !b.gameObject_.activeInHierarchy) return;
            if (b.enabled) Enable(b);
            else Disable(b);
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && !b.destroyed && go.activeInHierarchy) Enable(b);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject_.activeSelf) ActivateTree(child.gameObject_);
            }
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b) Disable(b);
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject_.activeSelf) DeactivateTree(child.gameObject_);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.inScene && go.activeInHierarchy) DeactivateTree(go);
                DestroyTree(go);
                Transform t = go.transform;
                if (t.parentInternal != null) t.parentInternal.children.Remove(t);
                else RootList(t).Remove(t);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is ignored without a message here, while Unity refuses it
                // with an error.
                if (c is Transform) return;
                if (c is Behaviour b) Disable(b);
                DestroyComponent(c);
                c.gameObject_.components.Remove(c);
            }
            else
            {
                obj.OnDestroyObject();
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject_);
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            go.destroyed = true;
            sceneObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            if (c is Behaviour b && b.awoken && c.gameObject_.inScene) Call(b, "OnDestroy");
            c.OnDestroyObject();
            components.Remove(c);
        }
    }
}
