// Stand-in for Unity Analytics: a custom event is printed on one line, with its data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData == null ? Enumerable.Empty<string>() : eventData.Select(p => p.Key + "=" + p.Value);
            Console.WriteLine(string.Join(" ", new[] { "[Analytics]", customEventName }.Concat(data)));
        }
    }
}
