/*
 * Summary window contract; EnsureClosed closes the window only while it is open.
 */
namespace Trimble.Quadri.ConnectorCommon.UI
{
    public interface ISummaryForm
    {
        void Show();
        bool Activate();
        void EnsureClosed();
    }
}
