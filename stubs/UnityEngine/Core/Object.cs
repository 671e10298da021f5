// Stand-in for Unity's Object (engine not on these machines): a destroyed object compares equal to
// null and converts to false, Destroy takes effect at the end of the frame, Instantiate copies a
// GameObject hierarchy as Unity serializes it (see Cloner).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        [SerializeField] string m_Name = string.Empty;
        internal bool destroyed;
        readonly int instanceId = ++nextId;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }

        public override int GetHashCode() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) EngineHost.destroyQueue.Add(obj);
        }

        internal virtual void OnDestroyObject() { destroyed = true; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent);
        }
    }
}
