/*
 * Window contract Progress uses: shown on construction, closed on dispose.
 */
namespace Trimble.Quadri.ConnectorCommon.UI
{
    public interface IProgressForm
    {
        void Show();
        void Close();
    }
}
