namespace Trimble.Quadri.ConnectorCommon.UI.Models
{
    /// <summary>
    /// One progress report: a message, the step, and optionally how far the step has come
    /// (Current of Total; a Total of 0 means the extent is unknown).
    /// </summary>
    public class ProgressStatus
    {
        public ProgressStatus(string message, ProgressStep step)
            : this(message, step, 0, 0)
        {
        }

        public ProgressStatus(string message, ProgressStep step, int current, int total)
        {
            Message = message;
            Step = step;
            Current = current;
            Total = total;
        }

        public string Message { get; }
        public ProgressStep Step { get; }
        public int Current { get; }
        public int Total { get; }
    }
}
