namespace Trimble.Quadri.ConnectorCommon.Logging
{
    /// <summary>
    /// Level of a log message. Info and Information are one level under two names.
    /// </summary>
    public enum LogEntryType
    {
        None,
        Debug,
        Info,
        Information = Info,
        Warning,
        Error
    }
}
