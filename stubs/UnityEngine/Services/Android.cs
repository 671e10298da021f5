// Stand-in for Unity's AndroidJavaClass and AndroidJavaObject (the Java bridge of the device, not on
// these machines): each call is printed as `Android: <class>.<member>(<args>)`. The activity and a
// class's static `instance` exist; the pen plugin's fields, by the names the scripts read, answer per
// current touch pressure 1 and type "finger", and false for pen support and detachment. Anything else
// does nothing and returns default.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;

        internal AndroidJavaObject(string className) { this.className = className; }

        public override string ToString() { return className; }

        static void Print(string cls, string member, object[] args)
        {
            Debug.Log("Android: " + cls + "." + member + "(" + string.Join(", ", args.Select(a => a is string ? "\"" + a + "\"" : Convert.ToString(a))) + ")");
        }

        public T Get<T>(string fieldName)
        {
            Print(className, fieldName, new object[0]);
            int count = Input.touchCount;
            object value = null;
            switch (fieldName)
            {
                case "touch_pressure": value = Enumerable.Repeat(1f, count).ToArray(); break;
                case "touch_type": value = Enumerable.Repeat("finger", count).ToArray(); break;
                case "penSupported":
                case "Detached": value = false; break;
            }
            return value is T t ? t : default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            Print(className, fieldName, new object[0]);
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
            return default(T);
        }

        public void SetStatic<T>(string fieldName, T val) { Print(className, fieldName, new object[] { val }); }

        public void CallStatic(string methodName, params object[] args) { Print(className, methodName, args); }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Print(className, methodName, args);
            if (methodName == "instance" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(className);
            return default(T);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
