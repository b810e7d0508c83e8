/*
 * Adapts log4net to the connector's ILogger interface and echoes each entry to EventLogged
 * subscribers. The static constructor configures log4net once from the embedded log4net.xml
 * resource, then fetches the shared "ORDQuadri" logger and records the OS version. Every instance
 * writes through that one logger.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using Trimble.Quadri.ConnectorCommon.Logging;
using log4net;
using log4net.Config;

namespace OpenRoadsQuadri.Logging
{
    [ExcludeFromCodeCoverage]
    internal class Log4NetLogger : ILogger
    {
        private const string Log4NetConfigFile = "log4net.xml";
        private static readonly ILog s_log;

        public event LogEventDelegate EventLogged;

        static Log4NetLogger()
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Log4NetConfigFile))
            {
                Console.WriteLine(XmlConfigurator.Configure(stream));
            }

            s_log = LogManager.GetLogger("ORDQuadri");
            s_log.Info($"OSVersion {Environment.OSVersion}");
        }

        public void Log(string message, LogEntryType level, Exception exception = null)
        {
            switch (level)
            {
                case LogEntryType.Debug:
                    s_log.Debug(message, exception);
                    break;
                case LogEntryType.Error:
                    s_log.Error(message, exception);
                    break;
                case LogEntryType.Warning:
                    s_log.Warn(message, exception);
                    break;
                // LogEntryType values other than Debug, Error and Warning are written at Info
                // level.
                default:
                    s_log.Info(message, exception);
                    break;
            }

            // Subscribers receive only the message and level; the exception goes to log4net alone.
            EventLogged?.Invoke(message, level);
        }
    }
}
