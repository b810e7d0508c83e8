/*
 * Creates an ellipse proxy as a circle from its center, radius and normal.
 */
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.OpenRoads
{
    public interface IDEllipse3dProvider
    {
        IDEllipse3dProxy FromCenterRadiusNormal(IDPoint3dProxy centerIn, double radius, IDVector3dProxy normal);
    }
}
