using System;
using System.IO;
using log4net.Config;

namespace Log.Common.Log4Net
{
    /// <summary>
    /// ILog over log4net. The configuration is read once from log4net.config beside the program;
    /// without that file nothing is written.
    /// </summary>
    public class Log4NetLog : ILog
    {
        private static readonly Lazy<log4net.ILog> Logger = new Lazy<log4net.ILog>(() =>
        {
            try
            {
                var configFile = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config"));
                if (configFile.Exists)
                    XmlConfigurator.Configure(log4net.LogManager.GetRepository(typeof(Log4NetLog).Assembly), configFile);
            }
            catch (Exception)
            {
                // A broken configuration leaves logging off rather than stopping the program.
            }
            return log4net.LogManager.GetLogger(typeof(Log4NetLog));
        });

        public void Info(string message)
        {
            Write(() => Logger.Value.Info(message));
        }

        public void Error(Exception exception)
        {
            Write(() => Logger.Value.Error(exception?.Message, exception));
        }

        public void Error(string message, Exception exception)
        {
            Write(() => Logger.Value.Error(message, exception));
        }

        private static void Write(Action write)
        {
            try
            {
                write();
            }
            catch (Exception)
            {
                // Logging never throws.
            }
        }
    }
}
