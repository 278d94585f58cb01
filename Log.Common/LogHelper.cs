using System;
using Log.Common.Log4Net;

namespace Log.Common
{
    /// <summary>
    /// Logging for static code that has no ILog handed in.
    /// </summary>
    public static class LogHelper
    {
        private static readonly ILog Log = new Log4NetLog();

        public static void Info(string message)
        {
            Log.Info(message);
        }

        /// <summary>
        /// With isWriteStack the whole exception is written, otherwise only its message.
        /// </summary>
        public static void Error(Exception exception, bool isWriteStack)
        {
            if (isWriteStack)
                Log.Error(exception);
            else
                Log.Info(exception?.Message);
        }
    }
}
