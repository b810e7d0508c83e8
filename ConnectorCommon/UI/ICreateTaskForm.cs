/*
 * Dialog contract; after ShowDialog returns true, Model holds the confirmed name and path.
 */
using Trimble.Quadri.ConnectorCommon.UI.Models;

namespace Trimble.Quadri.ConnectorCommon.UI
{
    public interface ICreateTaskForm
    {
        CreateTaskModel Model { get; }

        bool? ShowDialog();
    }
}
