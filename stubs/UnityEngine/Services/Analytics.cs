// Stand-in for Unity Analytics and Remote Settings (services not on these machines): a custom event
// is printed; remote settings never arrive, so Updated is never raised.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics: " + customEventName + " " + string.Join(" ", eventData.Select(kv => kv.Key + "=" + kv.Value)));
        }
    }
}

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

#pragma warning disable 0067
        public static event UpdatedEventHandler Updated;
#pragma warning restore 0067
    }
}
