/*
 * Adapts the Microsoft.Extensions.Logging ILogger interface onto one shared log4net logger. A
 * static constructor runs once before first use: it empties the log file under the local
 * application data folder, configures log4net from an XML resource embedded in the executing
 * assembly, fetches the named logger and records the OS version. IsEnabled and Log map each
 * LogLevel to the matching log4net level, with Trace folded into Debug.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;
using Microsoft.Extensions.Logging;

namespace TBCQuadri.Logging
{
    [ExcludeFromCodeCoverage]
    internal class Log4NetLogger : ILogger
    {
        private const string Log4NetConfigFile = "TBCQuadri.log4net.xml";

        private static readonly ILog s_log;

        static Log4NetLogger()
        {
            // The file is cleared before Configure runs, so it is emptied before log4net starts
            // writing to it; Console.WriteLine prints whatever Configure returns.
            using (Stream configStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Log4NetConfigFile))
            {
                // Clear File before add text.
                ClearLogFile();

                Console.WriteLine(XmlConfigurator.Configure(configStream));
            }

            s_log = LogManager.GetLogger("TBCQuadri");

            // Log OS type
            s_log.Info($"OSVersion {Environment.OSVersion}");
        }

        /// <summary>
        /// Truncates an existing log file to zero length instead of deleting it, and does nothing
        /// when the file is absent. Any exception is swallowed so a failure here cannot abort the
        /// static constructor.
        /// </summary>
        private static void ClearLogFile()
        {
            try
            {
                string pathInAppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Northwind Software\\Quadri Connector for Trimble Business Center\\log.txt");
                if (File.Exists(pathInAppData))
                {
                    File.WriteAllText(pathInAppData, string.Empty);
                }
            }
            catch
            {
                // Do nothing as Log file is created in Log4Net
            }
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            // Scopes are not supported; a using statement accepts a null resource, so callers can
            // still wrap code in BeginScope.
            return null;
        }

        /// <summary>
        /// Trace and Debug both report log4net's debug flag; LogLevel.None or any other value
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.Critical:
                    return s_log.IsFatalEnabled;
                    
                case LogLevel.Debug:
                case LogLevel.Trace:
                    return s_log.IsDebugEnabled;

                case LogLevel.Error:
                    return s_log.IsErrorEnabled;

                case LogLevel.Information:
                    return s_log.IsInfoEnabled;

                case LogLevel.Warning:
                    return s_log.IsWarnEnabled;

                default:
                    throw new ArgumentOutOfRangeException(nameof(logLevel));
            }
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // IsEnabled runs first, so a disabled level returns before the formatter is called,
            // and an unmapped level throws from IsEnabled.
            if (!IsEnabled(logLevel))
            {
                return;
            }

            if (formatter == null)
            {
                throw new ArgumentNullException(nameof(formatter));
            }
            string message = formatter(state, exception);

            // Nothing is written when the formatter yields null or empty text and there is no
            // exception to record.
            if (string.IsNullOrEmpty(message) && exception == null)
            {
                return;
            }

            switch (logLevel)
            {
                case LogLevel.Critical:
                    s_log.Fatal(message, exception);
                    break;

                case LogLevel.Debug:
                case LogLevel.Trace:
                    s_log.Debug(message, exception);
                    break;

                case LogLevel.Error:
                    s_log.Error(message, exception);
                    break;

                case LogLevel.Information:
                    s_log.Info(message, exception);
                    break;

                case LogLevel.Warning:
                    s_log.Warn(message, exception);
                    break;

                default:
                    s_log.Warn($"Encountered unknown log level {logLevel}, writing out as Info.");
                    s_log.Info(message, exception);
                    break;
            }
        }
    }
}
