/*
 * Exposes the parameters of a cone solid primitive: the two end centers as point proxies and the
 * radius at each end as plain doubles, read from the backing detail on every access.
 */
using Bentley.GeometryNET;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class DgnConeDetailProxy : IDgnConeDetailProxy
    {
        public DgnConeDetail BackingDetail { get; }

        public DgnConeDetailProxy( DgnConeDetail detail)
        {
            BackingDetail = detail;
        }

        public IDPoint3dProxy CenterA
        {
            get
            {
                return new DPoint3dProxy(BackingDetail.CenterA);
            }
        }
        public IDPoint3dProxy CenterB
        {
            get
            {
                return new DPoint3dProxy(BackingDetail.CenterB);
            }
        }
        /// <summary>
        /// RadiusA belongs to CenterA and RadiusB to CenterB; equal radii describe a cylinder.
        /// </summary>
        public double RadiusA
        {
            get
            {
                return BackingDetail.RadiusA;
            }
        }
        public double RadiusB
        {
            get
            {
                return BackingDetail.RadiusB;
            }
        }
    }
}
