// Engine stand-in: the default log handler; writes to Console.Out and raises Application's log callbacks.
using System;
using System.Diagnostics;
using System.Text;

namespace UnityEngine
{
    internal sealed class DebugLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            string message = string.Format(format, args);
            Console.Out.WriteLine(message);
            Application.CallLogCallback(message, Application.GetStackTraceLogType(logType) == StackTraceLogType.None ? "" : StackTraceText(), logType);
        }

        public void LogException(Exception exception, Object context)
        {
            string message = exception.GetType().Name + ": " + exception.Message;
            string stack = exception.StackTrace ?? "";
            Console.Out.WriteLine(message + Environment.NewLine + stack);
            Application.CallLogCallback(message, stack, LogType.Exception);
        }

        // The caller's stack as "Type:Method() (at file:line)" lines, engine frames left out.
        static string StackTraceText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (StackFrame f in new StackTrace(1, true).GetFrames() ?? new StackFrame[0])
            {
                var m = f.GetMethod();
                if (m == null || m.DeclaringType == null || m.DeclaringType.Assembly == typeof(DebugLogHandler).Assembly) continue;
                // Every frame gets empty parentheses here, while Unity's stack lines list the
                // frame's parameter types.
                sb.Append(m.DeclaringType.FullName).Append(':').Append(m.Name).Append("()");
                if (f.GetFileName() != null) sb.Append(" (at ").Append(f.GetFileName()).Append(':').Append(f.GetFileLineNumber()).Append(')');
                sb.Append('\n');
            }
            return sb.ToString();
        }
    }
}
