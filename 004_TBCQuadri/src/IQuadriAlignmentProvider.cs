/*
 * Declares the steps that send a host alignment to Quadri. Horizontal and vertical PolySegs become
 * an NDAPI design curve, either plain or for a utility line with a feature name.
 * CreateAlignmentTask then builds the alignment task under a general design task and reports an
 * EntityProcessedStatus.
 */
namespace TBCQuadri;

using System;
using TBCQuadri.Proxies;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.SnapIn;
using Cyvovo.Novapoint.Service.Geometry;

public interface IQuadriAlignmentProvider
{
    bool PolySeg2NDAPI_DesignCurve(IPolySegProxy psh, IPolySegProxy psv, out NDAPI_DesignCurve curve);

    bool UtilityLine2NDAPI_DesignCurve(IPolySegProxy psh, IPolySegProxy psv, string featurename, out NDAPI_DesignCurve designCurve);

    EntityProcessedStatus CreateAlignmentTask(IProject project, ISnapIn snapIn, Guid generalDesignTaskGUID, IPolySegProxy psh, IPolySegProxy psv, string tbctype, string featurename, string layer, string color, string featurePhase, IQuadriSession session, bool createAlignmentsWithNetworkConnection);
}
