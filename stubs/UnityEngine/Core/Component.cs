// Stand-in for Unity's Component, Behaviour and MonoBehaviour (engine not on these machines): the
// script base classes with their lookups, enabled state and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Component passes name, tag and component lookups on to its GameObject; Behaviour keeps the
    /// enabled flag and tells EngineHost of each real change; MonoBehaviour runs a new coroutine to
    /// its first yield at once and lists it both on itself and in EngineHost's shared list.
    /// </summary>
    public class Component : Object
    {
        internal GameObject gameObject_;
        internal int order;

        public GameObject gameObject { get { return gameObject_; } }

        public Transform transform { get { return gameObject_.transform; } }

        public override string name
        {
            get { return gameObject_ != null ? gameObject_.name : base.name; }
            set { if (gameObject_ != null) gameObject_.name = value; else base.name = value; }
        }

        public string tag { get { return gameObject_.tag; } set { gameObject_.tag = value; } }

        public bool CompareTag(string t) { return gameObject_.CompareTag(t); }

        public T GetComponent<T>() { return gameObject_.GetComponent<T>(); }

        public Component GetComponent(Type type) { return gameObject_.GetComponent(type); }

        public T[] GetComponents<T>() { return gameObject_.GetComponents<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject_.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject_.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return gameObject_.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken, enableCalled, started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                EngineHost.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject_ != null && gameObject_.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject_.activeInHierarchy || !gameObject_.inScene)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            coroutines.Add(co);
            EngineHost.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray()) co.Stop();
        }
    }
}
