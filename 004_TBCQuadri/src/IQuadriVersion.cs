/*
 * Declares queries for the main application and task connector versions, each of which may be
 * null, along with a switch that turns the version check off.
 */
namespace TBCQuadri;

using System;
using Novapoint.Service.TaskConnector;

public interface IQuadriVersion
{
    void DisableVersionNumberCheck();

    void VersionNumberQuadriDll(out Version? mainApplicationVersion, out Version? taskConnectorVersion, out Novapoint.Service.TaskConnector.ErrorCode quadriErrorCode);

    void VersionNumbers(out Version? mainApplicationVersion, out Version? taskConnectorVersion, out ErrorCode quadriErrorCode);
}
