/*
 * Signature of listeners that receive each logged message with its level.
 */
namespace Trimble.Quadri.ConnectorCommon.Logging
{
    public delegate void LogEventDelegate(string message, LogEntryType level);
}
