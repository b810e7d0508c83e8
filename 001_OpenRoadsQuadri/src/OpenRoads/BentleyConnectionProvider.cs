/*
 * Creates a BentleyConnection bound to whichever DGN model is active at the moment of each call,
 * and passes along the shared logger and session proxy.
 */
namespace OpenRoadsQuadri.OpenRoads
{
    using Proxies;
    using System.Diagnostics.CodeAnalysis;
    using Bentley.CifNET.SDK;
    using Bentley.MstnPlatformNET;
    using Bentley.DgnPlatformNET;
    using Trimble.Quadri.ConnectorCommon.Logging;

    [ExcludeFromCodeCoverage]
    internal class BentleyConnectionProvider : IBentleyConnectionProvider
    {
        private readonly ILogger _logger;
        private readonly ISessionProxy _session;

        public BentleyConnectionProvider(ILogger logger, ISessionProxy session)
        {
            _logger = logger;
            _session = session;
        }

        public IBentleyConnection GetConnectionToActiveDgnModel()
        {
            // Each call opens a new ConsensusConnection from the platform's global Session rather
            // than from the injected proxy. The returned object disposes that connection when it
            // is disposed.
            return new BentleyConnection(_logger, _session, new ConsensusConnection(Session.Instance.GetActiveDgnModelRef()));
        }
    }
}
