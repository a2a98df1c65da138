using System;
using log4net;

namespace RaldaNo.Logger
{
    /// <summary>
    /// Hands each call on to the log4net logger it wraps.
    /// </summary>
    internal class LogWrapper : ILogWrapper
    {
        private readonly ILog m_Log;

        public LogWrapper(ILog log)
        {
            m_Log = log;
        }

        public void Error(string message, Exception exception)
        {
            m_Log.Error(message, exception);
        }

        public void ErrorFormat(string format, params object[] args)
        {
            m_Log.ErrorFormat(format, args);
        }
    }
}
