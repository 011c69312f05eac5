// Stand-in for Firebase Analytics: an event is printed on one line, with its parameters.
using System;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public readonly string name;
        public readonly object value;

        public Parameter(string name, long value) { this.name = name; this.value = value; }

        public Parameter(string name, string value) { this.name = name; this.value = value; }

        public override string ToString() { return name + "=" + value; }
    }

    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";

        public static void LogEvent(string name)
        {
            LogEvent(name, new Parameter[0]);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            // Only prints the event; real Firebase Analytics sends it to the Firebase servers.
            Console.WriteLine(string.Join(" ", new[] { "[Firebase]", name }.Concat(parameters.Select(p => p.ToString()))));
        }
    }
}
