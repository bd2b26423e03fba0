using System.Diagnostics;

namespace Evritra.Voice.Common
{
    /// <summary>
    /// Writes debug lines through System.Diagnostics.Trace, so the host program chooses where they
    /// go by its trace listeners.
    /// </summary>
    public sealed class Logger
    {
        public static Logger Instance { get; } = new Logger();

        private Logger()
        {
        }

        /// <summary>
        /// Writes one line naming the class and the method, for example
        /// "Debug: BubbleNotification.HideBubble: BubbleNotification: Hiding".
        /// </summary>
        public void Debug(string className, string methodName, string message)
        {
            Trace.WriteLine($"{className}.{methodName}: {message}", "Debug");
        }
    }
}
