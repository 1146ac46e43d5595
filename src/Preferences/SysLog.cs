/*
 * Writes time-stamped lines to the Trace listeners only when the caller's flag is true. The
 * exception and stack-trace overloads all build a string and pass it to the string OutputLog.
 */
using System;
using System.Diagnostics;

namespace Preferences
{
    public class SysLog
    {
        public static void OutputLog(bool output, string message)
        {
            if (output)
            {
                // Local time down to milliseconds, then one space, then the message.
                Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, message));
            }
        }

        public static void OutputLog(bool output, Exception ex)
        {
            OutputLog(output, ex.ToString());
        }

        //日志后附加调用者的堆栈;
        public static void OutputLogWithTrace(bool output, string message)
        {
            // Skipping one frame starts the trace at the caller rather than this method. Passing
            // true asks for file and line numbers where symbols allow.
            OutputLog(output, message + Environment.NewLine + new StackTrace(1, true));
        }

        public static void OutputLogWithTrace(bool output, Exception ex)
        {
            OutputLog(output, ex.ToString() + Environment.NewLine + new StackTrace(1, true));
        }
    }
}
