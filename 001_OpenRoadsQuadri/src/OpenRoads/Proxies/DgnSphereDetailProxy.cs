/*
 * Exposes a sphere solid primitive's start latitude and latitude sweep as plain doubles and its
 * local-to-world placement as a transform proxy, read from the backing detail on each access.
 */
using Bentley.GeometryNET;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class DgnSphereDetailProxy : IDgnSphereDetailProxy
    {
        public DgnSphereDetail BackingDetail { get; }

        public DgnSphereDetailProxy(DgnSphereDetail detail)
        {
            BackingDetail = detail;
        }

        public double LatitudeSweep
        {
            get
            {
                return BackingDetail.LatitudeSweep;
            }
        }

        public double StartLatitude
        {
            get
            {
                return BackingDetail.StartLatitude;
            }
        }

        /// <summary>
        /// Wrapped anew on every read, like the point and vector members of the other detail
        /// proxies.
        /// </summary>
        public IDTransform3dProxy LocalToWorld
        {
            get
            {
                return new DTransform3dProxy(BackingDetail.LocalToWorld);
            }
        }
    }
}
