// Stand-in for ReflectionStudio's Tracer (ReflectionStudio.Core, not served by any registry):
// errors, message and exception, go to standard error.
using System;

namespace ReflectionStudio.Core.Events
{
    public static class Tracer
    {
        public static void Error(string message, Exception exception)
        {
            Console.Error.WriteLine(message);
            Console.Error.WriteLine(exception);
        }
    }
}
