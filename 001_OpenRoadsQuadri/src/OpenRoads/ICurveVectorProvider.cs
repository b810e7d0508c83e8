/*
 * Builds a curve-vector proxy describing the outer disk of an ellipse proxy.
 */
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.OpenRoads
{
    internal interface ICurveVectorProvider
    {
        ICurveVectorProxy CreateOuterDisk(IDEllipse3dProxy ellipse);
    }
}
