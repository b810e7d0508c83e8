/*
 * Exposes an ellipse or elliptical arc from the geometry library through IDEllipse3dProxy, for
 * internal use. Point and vector members are wrapped in new DPoint3dProxy or DVector3dProxy
 * objects on each read, and angles are wrapped in AngleProxy. Arc length, sweep in radians and the
 * circular and full tests pass straight through from the backing ellipse. Center, Vector0 and
 * Vector90 describe the ellipse frame that the point evaluations use.
 */
using Bentley.GeometryNET;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    internal class DEllipse3dProxy : IDEllipse3dProxy
    {
        [ExcludeFromCodeCoverage]
        public DEllipse3d BackingEllipse { get; }

        public IDPoint3dProxy Center
        {
            get
            {
                return new DPoint3dProxy(BackingEllipse.Center);
            }
        }
        public IDVector3dProxy UnitNormal
        {
            get
            {
                return new DVector3dProxy(BackingEllipse.UnitNormal);
            }
        }
        public double SweepAngleInRadians
        {
            get
            {
                // Returns a plain double in radians, whereas StartAngle and EndAngle come wrapped
                // as AngleProxy.
                return BackingEllipse.SweepAngle.Radians;
            }
        }
        public IAngleProxy StartAngle
        {
            get
            {
                return new AngleProxy(BackingEllipse.StartAngle);
            }
        }
        public IAngleProxy EndAngle
        {
            get
            {
                return new AngleProxy(BackingEllipse.EndAngle);
            }
        }
        public IDVector3dProxy Vector0
        {
            get
            {
                return new DVector3dProxy(BackingEllipse.Vector0);
            }
        }
        public IDVector3dProxy Vector90
        {
            get
            {
                return new DVector3dProxy(BackingEllipse.Vector90);
            }
        }

        public DEllipse3dProxy(DEllipse3d ellipse)
        {
            BackingEllipse = ellipse;
        }

        public double ArcLength()
        {
            return BackingEllipse.ArcLength();
        }

        public void FocalPoints(out IDPoint3dProxy focus0, out IDPoint3dProxy focus1)
        {
            BackingEllipse.FocalPoints(out var point3DFocus0, out var point3DFocus1);
            focus0 = new DPoint3dProxy(point3DFocus0);
            focus1 = new DPoint3dProxy(point3DFocus1);
        }

        public bool IsCircular()
        {
            return BackingEllipse.IsCircular();
        }

        public bool IsCircular(out double radius)
        {
            // The vector that the library returns with the radius is discarded, so only the radius
            // reaches the caller.
            return BackingEllipse.IsCircular(out radius, out DVector3d _);
        }

        public bool IsFull()
        {
            return BackingEllipse.IsFull();
        }

        public IDPoint3dProxy PointAtAngle(IAngleProxy angle)
        {
            // The argument must be an AngleProxy, because its BackingAngle is read after a cast;
            // any other IAngleProxy implementation throws InvalidCastException.
            return new DPoint3dProxy(BackingEllipse.PointAtAngle(((AngleProxy)angle).BackingAngle));
        }

        public IDPoint3dProxy PointAtFraction(double fraction)
        {
            // The fraction goes to the library unchanged, with no clamping here.
            return new DPoint3dProxy(BackingEllipse.PointAtFraction(fraction));
        }


    }
}
