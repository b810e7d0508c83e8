/*
 * Declares conversions both ways between host PolySeg geometry and the Quadri NDAPI line string,
 * polyline and design curve types, plus builders that turn alignment element lists into PolySegs.
 * Each conversion returns a bool for success and hands its result back through an out parameter.
 */
namespace TBCQuadri;

using System.Collections.Generic;
using TBCQuadri.Proxies;
using Trimble.Vce.Geometry.PolySeg;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;

public interface IPolySegConverter
{
    bool PolySeg2NDAPI_LineString(IPolySegProxy poly, out NDAPI_LineString line);

    bool PolySeg2NDAPI_Polyline(IPolySegProxy poly, out NDAPI_Polyline polyline);

    /// <summary>
    /// A design curve yields two PolySegs, one for the horizontal geometry and one for the
    /// vertical.
    /// </summary>
    bool NDAPI_DesignCurve2PolySeg(NDAPI_DesignCurve curve, out PolySeg psh, out PolySeg psv);

    bool NDAPI_Polyline2PolySeg(NDAPI_Polyline line, out PolySeg poly);

    bool NDAPI_LineString2PolySeg(NDAPI_LineString line, out PolySeg poly);

    PolySeg GetPolysegFromVerticalAlignmentPIElementList(List<VerticalAlignmentPIElement> verticalAlignmentPIElements, bool containsParabola);

    PolySeg GetPolysegFromHorizontalAlignmentElementList(List<HorizontalAlignmentElement> horizontalAlignmentElements);

    /// <summary>
    /// Splits vertical PI elements into matching point and radius lists, the same inputs that
    /// ITbcAlignmentProvider.CreateAlignment takes.
    /// </summary>
    void GetVerticalAlignmentPIElementList(List<VerticalAlignmentPIElement> verticalAlignmentPIElements, out List<Trimble.Vce.Geometry.Point3D> PIlist, out List<double> radiuslist);

    PolySeg GetPolysegFromVerticalAlignmentElementList(List<VerticalAlignmentElement> verticalAlignmentElements);
}
