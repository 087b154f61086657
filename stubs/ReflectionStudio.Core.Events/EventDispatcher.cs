// Stand-in for ReflectionStudio's EventDispatcher (ReflectionStudio.Core, not served by any registry):
// status lines go to standard output.
using System;

namespace ReflectionStudio.Core.Events
{
    public enum StatusEventType
    {
        Start,
        Busy,
        End
    }

    public class EventDispatcher
    {
        public static readonly EventDispatcher Instance = new EventDispatcher();

        public void RaiseStatus(string message, StatusEventType type)
        {
            Console.WriteLine(type + ": " + message);
        }
    }
}
