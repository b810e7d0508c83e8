/*
 * Declares the export of a host Model3D surface to Quadri as an NDAPI TIN surface inside a general
 * design task. It returns a status together with an error message and a Quadri error code.
 */
namespace TBCQuadri;

using System;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Vce.Gem;
using Trimble.Vce.Interfaces.Client;

public interface IQuadriSurfaceProvider
{
    /// <summary>
    /// Export a surface to Quadri
    /// </summary>
    EntityProcessedStatus ExportToNDAPI_TinSurface(IQuadriSession session, Guid generalDesignTaskGUID, IProject project, Model3D surface, string featurename, string layername, string featurePhase, out string error, out Novapoint.Service.TaskConnector.ErrorCode code);

}
