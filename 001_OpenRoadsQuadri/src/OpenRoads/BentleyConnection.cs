/*
 * Wraps a ConsensusConnection to the OpenRoads civil model and hands out its geometric models as
 * proxies. The constructor asks the session to process dependencies once. Any exception from that
 * step is logged at Info level and swallowed, so construction still succeeds.
 * GetActiveGeometricModel returns a model only when it lives in the session's active DGN file;
 * otherwise it logs why and returns null. Disposing the wrapper disposes the connection.
 */
namespace OpenRoadsQuadri.OpenRoads
{
    using Proxies;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using Bentley.CifNET.GeometryModel.SDK;
    using Bentley.CifNET.SDK;
    using Trimble.Quadri.ConnectorCommon.Logging;

    [ExcludeFromCodeCoverage]
    internal class BentleyConnection : IBentleyConnection, IDisposable
    {
        private readonly ILogger _logger;
        private readonly ISessionProxy _session;
        private readonly ConsensusConnection _connection;

        public BentleyConnection(ILogger logger, ISessionProxy session, ConsensusConnection connection)
        {
            _logger = logger;
            _session = session;
            _connection = connection;

            try
            {
                _session.ProcessDependencies();
            }
            catch (Exception e)
            {
                _logger.Log("Unexpected session error.", LogEntryType.Info, e);
            }
        }

        public IEnumerable<IGeometricModelProxy> GetAllGeometricModels()
        {
            // Select is lazy, so each model is wrapped only as the caller enumerates the returned
            // sequence.
            return ToProxies(_connection.GetAllGeometricModels());
        }

        public IGeometricModelProxy GetActiveGeometricModel()
        {
            var model = _connection.GetActiveGeometricModel();
            if (model == null)
            {
                _logger.Log("There is no active geometric model for the active dgn model.", LogEntryType.Info);
                return null;
            }

            var fileName = model.DgnModel.GetDgnFile().GetFileName();
            // Full path strings are compared with ordinal equality, so a difference in case or
            // separators counts as a different file.
            if (fileName != _session.ActiveDgnFile.GetFileName())
            {
                _logger.Log($"Active geometric model is in a different file: `{model.DgnModel.ModelName}` DGN model under `{Path.GetFileName(fileName)}`.", LogEntryType.Info);
                return null;
            }

            return ToProxy(model);
        }

        private static IEnumerable<IGeometricModelProxy> ToProxies(IEnumerable<GeometricModel> models)
        {
            return models.Select(ToProxy);
        }

        private static IGeometricModelProxy ToProxy(GeometricModel model)
        {
            // A null model maps to a null proxy instead of throwing.
            return model == null ? null : new GeometricModelProxy(model);
        }

        #region IDisposable Support
        private bool _disposedValue; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                // With disposing false, nothing is released and only the flag is set.
                if (disposing)
                {
                    _connection.Dispose();
                }

                // The flag makes repeated Dispose calls no-ops.
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
