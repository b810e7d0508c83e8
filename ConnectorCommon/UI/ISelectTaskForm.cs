/*
 * Dialog contract; after ShowDialog returns true, SelectedTask holds the picked task.
 */
using Trimble.Quadri.ConnectorCommon.Quadri;

namespace Trimble.Quadri.ConnectorCommon.UI
{
    public interface ISelectTaskForm
    {
        IQuadriTask SelectedTask { get; }

        bool? ShowDialog();
    }
}
