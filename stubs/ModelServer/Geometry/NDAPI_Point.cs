// Stand-in for the model server's client library: a point of the server's geometry.
namespace Cyvovo.Novapoint.Service.Geometry
{
    public class NDAPI_Point : Geometry
    {
        // The server's marker for a point without elevation.
        internal const double UndefinedZ = -999999;

        public double X;
        public double Y;
        public double Z;

        public NDAPI_Point()
        {
        }

        public NDAPI_Point(double x, double y) : this(x, y, UndefinedZ)
        {
        }

        public NDAPI_Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public bool HasUndifinedZ => Z <= UndefinedZ + 0.5;
    }
}
