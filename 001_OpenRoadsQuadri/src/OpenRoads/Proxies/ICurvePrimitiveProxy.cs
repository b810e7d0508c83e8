using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the CurvePrimitive class.
    /// </summary>
    public interface ICurvePrimitiveProxy
    {
        /// <summary>
        /// Tries to get the primitive as a line.
        /// </summary>
        bool TryGetLine(out IDSegment3dProxy segment);

        /// <summary>
        /// Tries to get the primitive as a line string.
        /// </summary>
        bool TryGetLineString(out List<IDPoint3dProxy> points);

        /// <summary>
        /// Tries to get the primitive as an arc.
        /// </summary>
        bool TryGetArc(out IDEllipse3dProxy arc);

        /// <summary>
        /// Gets the primitive as a B-spline curve.
        /// </summary>
        IMSBsplineCurveProxy GetBSplineCurve();

        /// <summary>
        /// Gets the child curve vector.
        /// </summary>
        ICurveVectorProxy GetChildCurveVector();

        /// <summary>
        /// Gets the start and end points.
        /// </summary>
        bool GetStartEnd(out IDPoint3dProxy pointA, out IDPoint3dProxy pointB);

        /// <summary>
        /// Gets a value indicating whether the primitive is a line.
        /// </summary>
        bool IsLine();

        /// <summary>
        /// Gets a value indicating whether the primitive is a line string.
        /// </summary>
        bool IsLineString();

        /// <summary>
        /// Gets a value indicating whether the primitive is an arc.
        /// </summary>
        bool IsArc();

        /// <summary>
        /// Gets a value indicating whether the primitive is a B-spline.
        /// </summary>
        bool IsBSpline();
    }
}
