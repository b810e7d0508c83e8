/*
 * Reports the model server's version and feature checks derived from it.
 */
namespace Trimble.Quadri.ConnectorCommon.Quadri
{
    public interface IQuadriVersionProvider
    {
        string Version();

        System.Version QuadriMainApplicationVersion();

        bool IsQuadri2020OrPrevious();

        bool SupportsExtendedDesignCurve();
    }
}
