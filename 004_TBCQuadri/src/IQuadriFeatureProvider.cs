/*
 * Declares how host points and NDAPI geometry become Quadri features under a general design task,
 * with the type, name, layer, color and phase strings carried as default attributes. Both create
 * methods report an EntityProcessedStatus and hand back a Quadri error code, and the snap-in and
 * extra geometry attributes are optional.
 */
namespace TBCQuadri;

using System;
using System.Collections.Generic;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.Point;
using Trimble.Vce.Interfaces.SnapIn;
using Cyvovo.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;

public interface IQuadriFeatureProvider
{
    EntityProcessedStatus CreatePointFeatureWithDefaultAttributes(IPointLocation pointentity, IQuadriSession session, Guid generalDesignTaskGUID, IProject proj, string tbctype, string featurename, string layer, string color, string featurePhase, out Novapoint.Service.TaskConnector.ErrorCode quadriErrorCode, ISnapIn? snapIn = null);

    EntityProcessedStatus CreateFeatureWithDefaultAttributes(IQuadriSession session, Guid generalDesignTaskGUID, IProject proj, Cyvovo.Novapoint.Service.Geometry.Geometry geom, string tbctype, string featurename, string layer, string color, string featurePhase, out Novapoint.Service.TaskConnector.ErrorCode quadriErrorCode, ISnapIn? snapIn = null, List<KeyValuePair<string, string>>? geometryAttributes = null);

    /// <summary>
    /// Builds the attribute name and value pairs that features share, from the same descriptive
    /// strings the create methods take.
    /// </summary>
    List<KeyValuePair<string, string>> GetCommonAttributes(IProject project, ISnapIn snapIn, string tbctype, string featurename, string layer, string color, string featurePhase);

    string GetExternalID(IProject project, ISnapIn snapIn);
}
