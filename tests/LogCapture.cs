/*
 * Collects trace output for the length of a using block: the constructor adds the listener to the
 * process-wide Trace.Listeners, and disposal removes it.
 */
using System.Diagnostics;
using System.Text;

namespace Security.Tests
{
    /// <summary>
    /// Collects what FlexLMNETWrapper.LogEvent writes while it lives.
    /// </summary>
    internal sealed class LogCapture : TraceListener
    {
        private readonly StringBuilder text = new StringBuilder();

        public LogCapture()
        {
            Trace.Listeners.Add(this);
        }

        public string Text
        {
            get
            {
                // Trace writes may come from other threads, so reads and appends share a lock on
                // the buffer.
                lock (text)
                {
                    return text.ToString();
                }
            }
        }

        public override void Write(string message)
        {
            lock (text)
            {
                text.Append(message);
            }
        }

        public override void WriteLine(string message)
        {
            // Each line ends with a bare LF, whatever the platform's line ending.
            Write(message + "\n");
        }

        protected override void Dispose(bool disposing)
        {
            Trace.Listeners.Remove(this);
            base.Dispose(disposing);
        }
    }
}
