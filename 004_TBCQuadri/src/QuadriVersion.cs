using Autofac.Features.AttributeFilters;
using Microsoft.Extensions.Logging;
using Novapoint.Service.TaskConnector;
using System;

namespace TBCQuadri
{
    public class QuadriVersion : IQuadriVersion
    {
        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        /// <summary>
        /// Autofac's KeyFilter picks the ILogger registered with the key "Quadri".
        /// </summary>
        public QuadriVersion(
            [KeyFilter("Quadri")] Microsoft.Extensions.Logging.ILogger logger)
        {
            _logger = logger;
        }

        public void DisableVersionNumberCheck()
        {
            TaskConnectionManager.VersionNumberCheckFlag(false);
            _logger.LogInformation("Disable Version number check.");
        }

        public void VersionNumberQuadriDll(
            out Version mainApplicationVersion,
            out Version taskConnectorVersion,
            out ErrorCode quadriErrorCode)
        {
            // Presetting the outputs means they always have a value for the caller; the connector
            // call may overwrite them even if it then throws.
            mainApplicationVersion = new Version(0, 0, 0, 0);
            taskConnectorVersion = new Version(0, 0, 0, 0);
            quadriErrorCode = ErrorCode.NoError;
            try
            {
                _logger.LogInformation("Calling TaskConnectionManager.VersionNumberQuadriDll");
                TaskConnectionManager.VersionNumberQuadriDll(out mainApplicationVersion, out taskConnectorVersion);
            }
            catch (Novapoint.Service.TaskConnector.Exception ex)
            {
                quadriErrorCode = ex.Code;
                // A failed Quadri version check is reported to the caller as ErrorTaskConnectorDll
                // instead of its own code.
                if (ex.Code == ErrorCode.ErrorVersionNumberCheckQuadri)
                {
                    quadriErrorCode = ErrorCode.ErrorTaskConnectorDll;
                }
                _logger.LogError(ex, ex.Message);
            }
            catch (System.Exception up)
            {
                quadriErrorCode = ErrorCode.Undefined;
                _logger.LogError(up, up.Message);
            }

            // A zero version is logged only, and quadriErrorCode is not changed, so it can stay
            // NoError.
            if (mainApplicationVersion.CompareTo(new Version(0, 0, 0, 0)) == 0)
            {
                _logger.LogError("mainApplicationVersion is (0, 0, 0, 0) in TaskConnectionManager.VersionNumberQuadriDll");
            }
        }

        /// <summary>
        /// Same flow as VersionNumberQuadriDll, calling TaskConnectionManager.VersionNumber and
        /// using the same error code mapping and logging.
        /// </summary>
        public void VersionNumbers(
            out Version mainApplicationVersion,
            out Version taskConnectorVersion,
            out ErrorCode quadriErrorCode)
        {
            mainApplicationVersion = new Version(0, 0, 0, 0);
            taskConnectorVersion = new Version(0, 0, 0, 0);
            quadriErrorCode = ErrorCode.NoError;
            try
            {
                _logger.LogInformation("Calling TaskConnectionManager.VersionNumber");
                TaskConnectionManager.VersionNumber(out mainApplicationVersion, out taskConnectorVersion);
            }
            catch (Novapoint.Service.TaskConnector.Exception ex)
            {
                quadriErrorCode = ex.Code;
                if (ex.Code == ErrorCode.ErrorVersionNumberCheckQuadri)
                {
                    quadriErrorCode = ErrorCode.ErrorTaskConnectorDll;
                }
                _logger.LogError(ex, ex.Message);
            }
            catch (System.Exception up)
            {
                quadriErrorCode = ErrorCode.Undefined;
                _logger.LogError(up, up.Message);
            }

            if (mainApplicationVersion.CompareTo(new Version(0, 0, 0, 0)) == 0)
            {
                _logger.LogError("mainApplicationVersion is (0, 0, 0, 0) in TaskConnectionManager.VersionNumber");
            }
        }
    }
}
