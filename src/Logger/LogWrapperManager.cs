using System;
using log4net;

namespace RaldaNo.Logger
{
    public static class LogWrapperManager
    {
        /// <summary>
        /// A wrapper over log4net's logger for type; log4net's configuration decides where it goes.
        /// </summary>
        public static ILogWrapper GetLogWrapper(Type type)
        {
            return new LogWrapper(LogManager.GetLogger(type));
        }
    }
}
