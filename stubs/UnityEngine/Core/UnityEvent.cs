// Stand-in for Unity's UnityEvent (engine not on these machines): persistent calls (a target object
// and a method name, with an optional fixed argument, as a scene file holds them) are serialized and
// copied by Instantiate; listeners added at run time with AddListener are not. Invoke calls the
// persistent calls first, then the listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argumentType;
        public string argument;

        internal void Invoke(object[] eventArgs)
        {
            if (!target) return;
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != methodName) continue;
                ParameterInfo[] ps = m.GetParameters();
                object[] args = null;
                if (argumentType != null)
                {
                    if (ps.Length != 1 || ps[0].ParameterType.FullName != argumentType) continue;
                    args = new[] { Convert.ChangeType(argument, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) };
                }
                else if (ps.Length == eventArgs.Length && Matches(ps, eventArgs)) args = eventArgs;
                else if (ps.Length == 0) args = new object[0];
                else continue;
                try
                {
                    m.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return;
            }
            Debug.LogError("Missing method " + methodName + " on " + target.GetType().Name);
        }

        static bool Matches(ParameterInfo[] ps, object[] args)
        {
            for (int i = 0; i < ps.Length; i++)
            {
                if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
            }
            return true;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        readonly List<Delegate> listeners = new List<Delegate>();

        /// <summary>What a scene file holds: the target's method is called on Invoke; a non-null argument is passed to it.</summary>
        public void AddPersistentCall(Object target, string methodName, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall
            {
                target = target,
                methodName = methodName,
                argumentType = argument == null ? null : argument.GetType().FullName,
                argument = argument == null ? null : Convert.ToString(argument, System.Globalization.CultureInfo.InvariantCulture),
            });
        }

        protected void AddDelegate(Delegate d) { listeners.Add(d); }

        protected void InvokeAll(params object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray()) call.Invoke(args);
            foreach (Delegate d in listeners.ToArray())
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Listeners can only be added here. Unity's UnityEvent can also remove them with
        /// RemoveListener and RemoveAllListeners, which this stub does not have.
        /// </summary>
        public void AddListener(UnityAction call) { AddDelegate(call); }

        public void Invoke() { InvokeAll(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }

        public void Invoke(T0 arg0) { InvokeAll(arg0); }
    }
}
