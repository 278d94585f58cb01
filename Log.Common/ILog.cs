using System;

namespace Log.Common
{
    /// <summary>
    /// Logging used by the services and view models; no call throws.
    /// </summary>
    public interface ILog
    {
        void Info(string message);

        void Error(Exception exception);

        void Error(string message, Exception exception);
    }
}
