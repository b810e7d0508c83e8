using System;

namespace Trimble.Quadri.ConnectorCommon.Logging
{
    /// <summary>
    /// Receives the connector's log messages; EventLogged passes each message on to listeners.
    /// </summary>
    public interface ILogger
    {
        event LogEventDelegate EventLogged;

        void Log(string message, LogEntryType level = LogEntryType.Info, Exception exception = null);
    }
}
