// Stands in for Unity Analytics (UnityEngine.Analytics): each custom event is printed as "Analytics <name> k=v ...".
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum Gender { Male = 0, Female = 1, Unknown = 2 }

    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var pairs = eventData == null ? "" : string.Concat(eventData.Select(p => " " + p.Key + "=" + p.Value));
            System.Console.Out.WriteLine("Analytics " + customEventName + pairs);
        }
        public static void SetUserGender(Gender gender) { }
        public static void SetUserBirthYear(int birthYear) { }
    }
}
