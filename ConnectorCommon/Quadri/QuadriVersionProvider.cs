using Novapoint.Service.TaskConnector;

namespace Trimble.Quadri.ConnectorCommon.Quadri
{
    /// <summary>
    /// The model server's version numbers, read on every call. A server that cannot tell its
    /// version reports 0.0.0.0 (unknown), which counts as an old server.
    /// </summary>
    public class QuadriVersionProvider : IQuadriVersionProvider
    {
        public string Version()
        {
            ReadVersions(out System.Version application, out System.Version connector);
            return string.Format("Quadri {0} (Task Connector {1})", application, connector);
        }

        public System.Version QuadriMainApplicationVersion()
        {
            ReadVersions(out System.Version application, out _);
            return application;
        }

        /// <summary>
        /// The major version is the release year after 2000: 20 is 2020.
        /// </summary>
        public bool IsQuadri2020OrPrevious()
        {
            return QuadriMainApplicationVersion().Major <= 20;
        }

        /// <summary>
        /// The extended design curve (full vertical elements) comes with the alignment info of
        /// 22 builds after 30378.
        /// </summary>
        public bool SupportsExtendedDesignCurve()
        {
            System.Version version = QuadriMainApplicationVersion();
            return version.Major > 22 || (version.Major == 22 && version.Build > 30378);
        }

        private static void ReadVersions(out System.Version application, out System.Version connector)
        {
            try
            {
                TaskConnectionManager.VersionNumber(out application, out connector);
            }
            catch (Novapoint.Service.TaskConnector.Exception)
            {
                application = new System.Version(0, 0, 0, 0);
                connector = new System.Version(0, 0, 0, 0);
            }
        }
    }
}
