/*
 * Exposes the parameters of a box solid primitive: base and top origins, the X and Y direction
 * vectors, and the base and top sizes along X and Y. Points and vectors are wrapped in new proxies
 * on each read, while the four sizes pass straight through as doubles.
 */
using Bentley.GeometryNET;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    public class DgnBoxDetailProxy : IDgnBoxDetailProxy
    {
        /// <summary>
        /// Only this property is excluded from coverage, unlike the other detail proxies, which
        /// carry the attribute on the class.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public DgnBoxDetail BackingDetail { get; }

        public DgnBoxDetailProxy(DgnBoxDetail detail)
        {
            BackingDetail = detail;
        }

        public IDPoint3dProxy BaseOrigin
        {
            get
            {
                return new DPoint3dProxy(BackingDetail.BaseOrigin);
            }
        }
        public IDPoint3dProxy TopOrigin
        {
            get
            {
                return new DPoint3dProxy(BackingDetail.TopOrigin);
            }
        }
        public IDVector3dProxy VectorX
        {
            get
            {
                return new DVector3dProxy(BackingDetail.VectorX);
            }
        }
        public IDVector3dProxy VectorY
        {
            get
            {
                return new DVector3dProxy(BackingDetail.VectorY);
            }
        }
        public double BaseX
        {
            get
            {
                return BackingDetail.BaseX;
            }
        }
        public double BaseY
        {
            get
            {
                return BackingDetail.BaseY;
            }
        }
        public double TopX
        {
            get
            {
                return BackingDetail.TopX;
            }
        }
        public double TopY
        {
            get
            {
                return BackingDetail.TopY;
            }
        }
    }
}
