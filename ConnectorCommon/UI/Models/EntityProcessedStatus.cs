namespace Trimble.Quadri.ConnectorCommon.UI.Models
{
    /// <summary>
    /// Outcome of sending or receiving one entity. The parts name the same outcome differently,
    /// so names that mean the same outcome share one value: a status set under one name is
    /// counted under the other.
    /// </summary>
    public enum EntityProcessedStatus
    {
        NotProcessed,
        Succeeded,
        Success = Succeeded,
        Added = Succeeded,
        Processed = Succeeded,
        DataExported = Succeeded,
        OK = Succeeded,
        Skipped,
        Skiped = Skipped,
        Failed,
        Fail = Failed,
        Failure = Failed,
        ProcessingError,
        NotSupported,
        Unsupported = NotSupported,
        Conflict
    }
}
