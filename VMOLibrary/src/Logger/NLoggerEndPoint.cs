using NLog;
using System;
using System.Diagnostics;
using System.Globalization;

namespace VMOLibrary.Logger
{
    /// <summary>
    /// A class's logging endpoint over an NLog logger. LogMethod returns a method scope that logs
    /// the method's entry at once and its exit when the scope is disposed by `using`.
    /// </summary>
    public class NLoggerEndPoint : IDisposable
    {
        private readonly NLog.Logger m_Logger;
        /// <summary>
        /// True for a method scope made by LogMethod; only a scope logs its exit on Dispose.
        /// </summary>
        private readonly bool m_MethodScope;
        private readonly string m_MethodName;

        public NLoggerEndPoint(NLog.Logger logger, bool methodScope)
            : this(logger, methodScope, null)
        {
        }

        private NLoggerEndPoint(NLog.Logger logger, bool methodScope, string methodName)
        {
            m_Logger = logger;
            m_MethodScope = methodScope;
            m_MethodName = methodName;
        }

        public NLoggerEndPoint LogMethod()
        {
            string methodName = new StackFrame(1).GetMethod().Name;
            Write(LogLevel.Debug, null, "Enter {0}", methodName);
            return new NLoggerEndPoint(m_Logger, true, methodName);
        }

        public void Dispose()
        {
            if (m_MethodScope)
            {
                Write(LogLevel.Debug, null, "Exit {0}", m_MethodName);
            }
        }

        public void LogIt(LogLevel level, string message)
        {
            Write(level, null, "{0}", message);
        }

        public void Debug(string format, params object[] args) { Write(LogLevel.Debug, null, format, args); }
        public void Info(string format, params object[] args) { Write(LogLevel.Info, null, format, args); }
        public void Warn(string format, params object[] args) { Write(LogLevel.Warn, null, format, args); }
        public void Error(string format, params object[] args) { Write(LogLevel.Error, null, format, args); }

        public void DebugException(string format, Exception e) { Write(LogLevel.Debug, e, format); }
        public void DebugException(string format, object arg, Exception e) { Write(LogLevel.Debug, e, format, arg); }
        public void InfoException(string format, Exception e) { Write(LogLevel.Info, e, format); }
        public void InfoException(string format, object arg, Exception e) { Write(LogLevel.Info, e, format, arg); }
        public void WarnException(string format, Exception e) { Write(LogLevel.Warn, e, format); }
        public void WarnException(string format, object arg, Exception e) { Write(LogLevel.Warn, e, format, arg); }
        public void ErrorException(string format, Exception e) { Write(LogLevel.Error, e, format); }
        public void ErrorException(string format, object arg, Exception e) { Write(LogLevel.Error, e, format, arg); }
        public void ErrorException(string format, object arg1, object arg2, Exception e) { Write(LogLevel.Error, e, format, arg1, arg2); }

        private void Write(LogLevel level, Exception e, string format, params object[] args)
        {
            if (!m_Logger.IsEnabled(level))
            {
                return;
            }
            // Without arguments the text is logged as it is, so braces in it need no escaping.
            LogEventInfo info = args.Length == 0
                ? new LogEventInfo(level, m_Logger.Name, format)
                : new LogEventInfo(level, m_Logger.Name, CultureInfo.InvariantCulture, format, args);
            info.Exception = e;
            // The wrapper type keeps this class out of ${callsite}.
            m_Logger.Log(typeof(NLoggerEndPoint), info);
        }
    }
}
