/*
 * Wraps a library Point3D so other code can read coordinates and measure plan distance through an
 * interface.
 */
using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Geometry;

namespace TBCQuadri.Proxies
{
    [ExcludeFromCodeCoverage]
    internal class TbcPoint3dProxy : ITbcPoint3dProxy
    {
        public Point3D BackingPoint { get; }

        public TbcPoint3dProxy(Point3D pt)
        {
            BackingPoint = pt;
        }

        public double X => BackingPoint.X;
        public double Y => BackingPoint.Y;
        public double Z => BackingPoint.Z;

        public bool Is2D => BackingPoint.Is2D;
        public bool Is3D => BackingPoint.Is3D;

        /// <summary>
        /// Builds new Point3D values from both backing points before passing them by ref; other
        /// must be a TbcPoint3dProxy.
        /// </summary>
        public double Distance2D(ITbcPoint3dProxy other)
        {
            Point3D pt1 = new Point3D(this.BackingPoint);
            Point3D pt2 = new Point3D(((TbcPoint3dProxy)other).BackingPoint);
            return Point3D.Distance2D(ref pt1, ref pt2);
        }
    }
}
