// Stand-in for Unity's GameObject (engine not on these machines): components, activation with the
// Awake/OnEnable/OnDisable callbacks, lookups by type and by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        [SerializeField] bool m_Active = true;
        [SerializeField] int m_Layer;
        [SerializeField] string m_Tag = "Untagged";
        /// <summary>False for prefabs: they live outside the scene and get no callbacks.</summary>
        internal bool inScene = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            bool rect = Array.IndexOf(types, typeof(RectTransform)) >= 0;
            Transform t = rect ? new RectTransform() : new Transform();
            t.gameObject_ = this;
            components.Add(t);
            EngineHost.Register(this, t);
            foreach (Type type in types)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
            }
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// any other value.
        /// </summary>
        public int layer { get { return m_Layer; } set { m_Layer = value; } }

        /// <summary>
        /// Any string is stored, so a tag that is not defined works in this stub, unlike Unity,
        /// where setting an undefined tag throws.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }

        public bool CompareTag(string t) { return m_Tag == t; }

        public bool activeSelf { get { return m_Active; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentInternal)
                {
                    if (!t.gameObject_.m_Active) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            EngineHost.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                Type need = req.m_Type0;
                if (need == typeof(RectTransform))
                {
                    if (!(transform is RectTransform)) ReplaceTransform();
                }
                else if (need != typeof(Transform) && GetComponent(need) == null)
                {
                    AddComponent(need);
                }
            }
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) ReplaceTransform();
                return transform;
            }
            Component c = Create(type);
            c.gameObject_ = this;
            components.Add(c);
            EngineHost.ComponentAdded(c);
            return c;
        }

        /// <summary>Made with the parameterless constructor, or without one where the class has none.</summary>
        internal static Component Create(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            Component c;
            if (ctor != null) c = (Component)ctor.Invoke(null);
            else
            {
                // No constructor of its own runs; the engine base classes still set up their fields.
                c = (Component)RuntimeHelpers.GetUninitializedObject(type);
                Type t = type.BaseType;
                while (t.GetConstructor(Type.EmptyTypes) == null) t = t.BaseType;
                t.GetConstructor(Type.EmptyTypes).Invoke(c, null);
            }
            Cloner.FillSerializedDefaults(c);
            return c;
        }

        void ReplaceTransform()
        {
            Transform old = transform;
            RectTransform rt = new RectTransform();
            rt.gameObject_ = this;
            rt.CopyFrom(old);
            components[0] = rt;
            EngineHost.ReplaceComponent(old, rt);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>Depth first from this object; this object counts even when inactive.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list, true);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list, bool first)
        {
            if (!first && !includeInactive && !go.m_Active) return;
            foreach (Component c in go.components)
            {
                if (c is T t) list.Add(t);
            }
            foreach (Transform child in go.transform.children) Collect(child.gameObject_, includeInactive, list, false);
        }

        /// <summary>
        /// Every parent is searched whether active or not, unlike Unity, whose GetComponentInParent
        /// without includeInactive skips components on inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentInternal)
            {
                T c = t.gameObject_.GetComponent<T>();
                if (c != null && (!(c is Object o) || o)) return c;
            }
            return default(T);
        }

        /// <summary>Finds an active object by name, or by a path such as "Canvas/Panel".</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject go in EngineHost.sceneObjects.ToArray())
            {
                if (go.transform.parentInternal != null && parts.Length > 1) continue;
                if (go.name != parts[0] || !go.activeInHierarchy) continue;
                if (parts.Length == 1) return go;
                Transform t = go.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && t.gameObject_.activeInHierarchy) return t.gameObject_;
            }
            return null;
        }
    }
}
