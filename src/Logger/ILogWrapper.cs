/*
 * Two error-logging calls; LogWrapper implements them by forwarding to log4net.
 */
using System;

namespace RaldaNo.Logger
{
    public interface ILogWrapper
    {
        void Error(string message, Exception exception);
        void ErrorFormat(string format, params object[] args);
    }
}
