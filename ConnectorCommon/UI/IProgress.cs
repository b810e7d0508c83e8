using System;
using System.Threading;
using Trimble.Quadri.ConnectorCommon.UI.Models;

namespace Trimble.Quadri.ConnectorCommon.UI
{
    /// <summary>
    /// Reports the progress of a long operation in a window while it lasts; Token is cancelled
    /// when the user cancels.
    /// </summary>
    public interface IProgress : IDisposable
    {
        CancellationToken Token { get; }

        void Update(ProgressStatus status);
    }
}
