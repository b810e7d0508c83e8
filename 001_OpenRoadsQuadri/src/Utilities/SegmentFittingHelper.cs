/*
 * Static geometry routines for alignment segments. An arc is given by two chord end points plus
 * either a signed radius or a bulge (arc height over chord length), and a radius of zero means a
 * straight line. BulgeToRadius and RadiusToBulge convert between the two forms, and ArcMiddlePoint
 * builds on RadiusToBulge. A spiral is given by its parameter A and its end radii;
 * ClothoidTangents chains ClothoidLength, ClothoidCoordinates (which uses CloCos and CloSin) and
 * EgmAtan to orient one between two points.
 */
using System;
namespace OpenRoadsQuadri.Utilities
{
    public static class SegmentFittingHelper
    {
        /// <summary>
        /// Bulges within 1e-6 of zero mean a straight segment and return 0. Otherwise the radius
        /// keeps the bulge's sign: chord 10 with bulge 0.25 gives 6.25, and bulge 0.5 gives 5, a
        /// half circle.
        /// </summary>
        public static double BulgeToRadius(double x1, double y1, double x2, double y2, double bulge, out bool overhalfcircle)
        {
            double rad = 0;
            double dy = 0, dx = 0, dist = 0, coslas = 0;
            overhalfcircle = false;

            if (Math.Abs(bulge) > 0.000001)
            {
                dx = x2 - x1;
                dy = y2 - y1;
                dist = Math.Sqrt(dx * dx + dy * dy);

                if (Math.Abs(bulge) <= 0.5001)
                {
                    rad = 0.5 * dist * (bulge + 1 / (4 * bulge));
                }
                else
                {
                    overhalfcircle = true;
                    rad = 0.5 * dist * (bulge + 1 / (4 * bulge));
                }
            }
            return rad;
        }

        /// <summary>
        /// A zero radius returns 0, as does a radius shorter than half the chord, where no arc
        /// fits; overhalfcircle picks the major or the minor arc.
        /// </summary>
        public static double RadiusToBulge(double x1, double y1, double x2, double y2, double rad, bool overhalfcircle)
        {
            double dx = 0, dy = 0, dist = 0, sqdis = 0;
            double sqrad = 0;
            double dradrap = 0;
            double alfa = 0;
            double radius = 0;
            double dra = 0, sqdra = 0, drap = 0;

            if (0 != rad)
            {
                dx = x1 - x2;
                dy = y1 - y2;
                dist = Math.Sqrt(dx * dx + dy * dy);
                dra = dist / 2;          /* Halva rak linje */
                drap = Math.Abs(rad);   /* Radien         */

                if (Math.Abs(drap - dra) < 0.000001)
                {
                    sqrad = 0;
                }
                else if (drap > dra)
                {
                    sqrad = Math.Sqrt(rad * rad - dra * dra);  /* Sagan  */
                }
                else                           /* Radien er for kort */
                {
                    return 0.0;
                }

                /* Redefinerer halvdegningen */
                if (overhalfcircle)   /*  Radien er stor  */
                {
                    // Arc height is the radius plus or minus the centre's distance from the chord:
                    // chord 10 and radius 6.25 give distance 3.75, heights 10 or 2.5, and bulges
                    // 1.0 or 0.25.
                    radius = Math.Abs(drap + sqrad);
                }
                else              /*  Radien er liten */
                {
                    radius = Math.Abs(drap - sqrad);
                }

                if (dist > 0)
                {
                    dradrap = radius / dist;
                }

                if (rad < 0)
                {
                    dradrap = dradrap * -1;
                }
            }

            return dradrap;
        }

        /// <summary>
        /// Same steps as RadiusToBulge, but returns the unsigned arc height. The local
        /// overhalfcircle stays false, so chord 10 and radius 6.25 give 2.5.
        /// </summary>
        public static double RadiusToArcHeight(double x1, double y1, double x2, double y2, double rad)
        {
            double dx = 0, dy = 0, dist = 0, sqdis = 0;
            double sqrad = 0;
            double heigth = 0;
            double alfa = 0, dradrap = 0;
            bool overhalfcircle = false;

            double dra = 0, sqdra = 0, drap = 0;
            if (0 != rad)
            {
                dx = x1 - x2;
                dy = y1 - y2;
                dist = Math.Sqrt(dx * dx + dy * dy);
                dra = dist / 2; /* Halva rak linje */
                drap = Math.Abs(rad);  /* Radien         */
                if (Math.Abs(drap - dra) < 0.000001)
                {
                    sqrad = 0;
                }
                else if (drap > dra)
                {
                    sqrad = Math.Sqrt(rad * rad - dra * dra);  /* Sagan  */
                }
                else                           /* Radien er for kort  */
                {
                    return 0.0;
                }

                /* Redefinerer halvdegningen */
                if (overhalfcircle)  /*  Radien er stor  */
                {
                    heigth = Math.Abs(drap + sqrad);
                }
                else            /*  Radien er liten */
                {
                    heigth = Math.Abs(drap - sqrad);
                }
            }
            return heigth;
        }

        /// <summary>
        /// A zero radius means a straight end. From a straight, A squared is R times L, so r2 400
        /// and L 100 give 200. Between radii 1000 and 500 over L 50, A is about 223.6; equal radii,
        /// or both zero, give 0.
        /// </summary>
        public static double ClothoidParameterByLength(double r1, double r2, double L)
        {
            double a = 0;

            if (r1 == 0)
            {
                a = Math.Sqrt(Math.Abs(r2 * L));
            }
            else if (r2 == 0)
            {
                a = Math.Sqrt(Math.Abs(r1 * L));
            }
            else if (r1 != r2)
            {
                a = Math.Sqrt(Math.Abs(L * r1 * r2 / (r1 - r2)));
            }

            return a;
        }

        /// <summary>
        /// Inverse of ClothoidParameterByLength. A squared over R is the distance from the spiral's
        /// zero-curvature point, a zero radius counts as 0, and the length is the difference, so A
        /// 200, r1 0, r2 400 gives 100.
        /// </summary>
        public static double ClothoidLength(double r1, double r2, double a)
        {
            double A2 = 0;
            double A2_R1 = 0;
            double A2_R2 = 0;

            if (a == 0)
            {
                return 0;
            }

            A2 = a * a;
            if (r1 != 0)
            {
                A2_R1 = Math.Abs(A2 / r1);
            }

            if (r2 != 0)
            {
                A2_R2 = Math.Abs(A2 / r2);
            }

            return Math.Abs(A2_R2 - A2_R1);   /* Begge klotoidelengde i omvendt retning */
        }

        /// <summary>
        /// A zero radius returns the chord midpoint. Otherwise the midpoint is shifted by bulge
        /// times (dy, -dx), a perpendicular as long as the arc height; a positive radius puts it to
        /// the right of the travel direction, so (0,0) to (10,0) with radius 6.25 gives (5, -2.5).
        /// </summary>
        public static void ArcMiddlePoint(double x1, double y1, double x2, double y2, double radius, bool overhalfcircle, out double x, out double y)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            double fpoyx = 0, fpoxy = 0;
            double f = 0;
            if (radius == 0) // Straight line 
            {
                x = x1 + dx / 2.0;
                y = y1 + dy / 2.0;
                return;
            }
            f = RadiusToBulge(x1, y1, x2, y2, radius, overhalfcircle);

            fpoyx = f * dy;
            fpoxy = -f * dx;

            x = (x1 + x2) / 2.0 + fpoyx;
            y = (y1 + y2) / 2.0 + fpoxy;
        }

        public static void ArcMiddlePoint(double x1, double y1, double x2, double y2, double radius, out double x, out double y)
        {
            ArcMiddlePoint(x1, y1, x2, y2, radius, false, out x, out y);
        }

        /// <summary>
        /// Fixed polynomial in t squared, evaluated in nested form, equal to 1 at t = 0; CloSin is
        /// its odd counterpart, 0 at t = 0. ClothoidCoordinates scales both by a distance to get
        /// spiral points.
        /// </summary>
        public static double CloCos(double t)
        {
            double tt = t * t;

            return (1 - tt * (0.1 - tt * (0.004629629629629629 - tt * (0.00010683760683760684 - tt * (1.4589169000933706e-06 - tt / 7.62048e+07)))));
        }
        public static double CloSin(double t)
        {
            double tt = t * t;

            return (t * (0.3333333333333333 - tt * (0.023809523809523808 - tt * (0.0007575757575757576 - tt * (1.3227513227513228e-05 - tt * (1.4503852223150468e-07 - tt / 9.180864e+08))))));
        }

        /// <summary>
        /// Chord of a spiral piece of length s that starts at radius r1, in a frame whose x axis is
        /// the start tangent; f is the tangent change. A of 0 returns false with zero outputs. The
        /// tangent angle at distance d from the zero-curvature point is d squared over twice A
        /// squared.
        /// </summary>
        public static bool ClothoidCoordinates(double r1, double r2, double a, double s, out double u, out double v, out double f)
        {
            double A2 = 0;
            double A2R1 = 0;
            double A2R2 = 0;
            double ti1 = 0;
            double ti2 = 0;
            double x1 = 0;
            double y1 = 0;
            double x2 = 0;
            double y2 = 0;
            u = v = f = 0;

            if (a == 0)
            {
                return false;
            }

            A2 = a * a;
            if (r1 != 0)
            {
                A2R1 = Math.Abs(A2 / r1);
            }

            if (r2 != 0)
            {
                A2R2 = Math.Abs(A2 / r2);
            }

            /* Nye b_a og b_b vil alltid gi klotoid med samme fortegn som radiene */
            A2R1 = Math.Sign(A2R2 - A2R1) * A2R1;
            A2R2 = Math.Sign(A2R2 - A2R1) * A2R2;
            A2R2 = A2R1 + s;

            /* Fortegn +1 når rotasjonsretning og krumningsretning er samme, ellers -1 */
            var fortegn = Math.Sign(A2R1 + A2R2) * Math.Sign(r1 + r2);
            // Example r1 0, r2 400, A 200, s 100: the angles are 0 and 0.125 rad, so u is about
            // 99.84, v about 4.16 and f 0.125. If r1 + r2 is 0, the sign is 0 and every angle is
            // 0.
            ti1 = fortegn * A2R1 * A2R1 / A2 / 2;
            ti2 = fortegn * A2R2 * A2R2 / A2 / 2;

            x1 = A2R1 * CloCos(ti1);
            y1 = A2R1 * CloSin(ti1);
            x2 = A2R2 * CloCos(ti2);
            y2 = A2R2 * CloSin(ti2);

            /* Rotasjon med vinker ti1 av y- og z-koordinatene, (x får ny plass) */
            u = Math.Cos(ti1) * (x2 - x1) + Math.Sin(ti1) * (y2 - y1);
            v = -Math.Sin(ti1) * (x2 - x1) + Math.Cos(ti1) * (y2 - y1);
            f = ti2 - ti1;
            return true;
        } /* clothoidCoordinates() */

        /// <summary>
        /// Angle of (dx, dy) counter-clockwise from the x axis, wrapped into [0, 2π). dx 0 gives
        /// π/2, 3π/2, or 0 when dy is also 0; (1, -1) gives 7π/4 and (-1, 1) gives 3π/4.
        /// </summary>
        public static double EgmAtan(double dy, double dx)
        {
            double vinkel = 0;

            if (0 != dx)
            {
                vinkel = Math.Atan(dy / dx);
            }
            else
            {
                vinkel = Math.Sign(dy) * Math.PI / 2;
            }

            if (dx < 0)
            {
                vinkel = vinkel + Math.PI;
            }

            if (vinkel < 0)
            {
                vinkel = vinkel + (2 * Math.PI);
            }

            return vinkel;
        }

        /// <summary>
        /// Builds the whole spiral's chord in its local frame, then finds the rotation that maps it
        /// onto the real chord. Since the local x axis is the start tangent, that rotation is t1,
        /// and t2 adds the tangent change. Returns false with zero tangents when either chord is
        /// under 1e-12, as happens with A 0.
        /// </summary>
        public static bool ClothoidTangents(double x1, double y1, double x2, double y2, double r1, double r2, double a, out double t1, out double t2)
        {
            double lengde = ClothoidLength(r1, r2, a);
            double dx = 0, dy = 0, dist = 0, sidis = 0, val = 0;
            double xi = 0, yi = 0, fi = 0;
            double fh, fs, tver = 0;

            t1 = 0;
            t2 = 0;

            ClothoidCoordinates(r1, r2, a, lengde, out xi, out yi, out fi);
            dx = x2 - x1;
            dy = y2 - y1;

            dist = Math.Sqrt(dx * dx + dy * dy);
            sidis = Math.Sqrt(xi * xi + yi * yi);

            if (dist > 1e-12 && sidis > 1e-12)
            {
                val = 1 / (dist * sidis);
                fh = (dx * xi + dy * yi) * val;
                fs = (dy * xi - dx * yi) * val;

                t1 = EgmAtan(fs, fh);
                t2 = t1 + fi;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Angle in radians that the tangent has turned after Length along a spiral whose degree of
        /// curve runs linearly from doc1 to doc2 degrees over SpiralLength, which must be nonzero.
        /// doc1 0, doc2 2 and both lengths 200 give 0.0349, i.e. 2 degrees.
        /// </summary>
        public static void PositionOnCombiningClothoid(double doc1, double doc2, double SpiralLength, double Length, out double theta)
        {
            doc1 = doc1 * (Math.PI / 180.0);
            doc2 = doc2 * (Math.PI / 180.0);

            theta = Length / 100.0 * (doc1 + 0.5 * (doc2 - doc1) * Length / SpiralLength);
        }

        /// <summary>
        /// Central angle in degrees of an arc 100 long on this radius: 5729.58 gives about 1, and
        /// any radius below 1e-6, negatives included, gives 0.
        /// </summary>
        public static double DegreeOfCurve(double Radius)
        {
            const double epsilon = 0.000001;

            if (Radius < epsilon)
                return (0);

            return (100 / Radius / Math.PI * 180);
        }

        /// <summary>
        /// Frame with origin (xo, yo) and x axis at cos cf, sin sf, starting as the identity frame.
        /// UOF and VOF map world points in, XOF and YOF map them back, and NEW moves only the
        /// origin.
        /// </summary>
        private class EgmRotate
        {
            private double xo;
            private double yo;
            private double sf;
            private double cf;
            private double df;

            public EgmRotate()
            {
                this.xo = 0;
                this.yo = 0;
                this.sf = 0;
                this.cf = 1;
                this.df = 0;
            }

            public double UOF(double x, double y)
            {
                return (this.cf * (x - this.xo) + this.sf * (y - this.yo));
            }

            public double VOF(double x, double y)
            {
                return ((-this.sf) * (x - this.xo) + this.cf * (y - this.yo));
            }

            public double XOF(double u, double v)
            {
                return (this.cf * u - this.sf * v + this.xo);
            }

            public double YOF(double u, double v)
            {
                return (this.sf * u + this.cf * v + this.yo);
            }

            public void NEW(double x, double y)
            {
                this.xo = x;
                this.yo = y;
            }

            /// <summary>
            /// Aims the axis at (x, y) and keeps that distance in df; a point within 1e-5 of the
            /// origin returns false and changes nothing. Origin (0,0) and point (0,5) give cf 0 and
            /// sf 1.
            /// </summary>
            public bool SetAxisPoint(double x, double y)
            {
                const double EGM_TEPS = 0.00001;

                double dx = x - this.xo;
                double dy = y - this.yo;

                if (Math.Abs(dx) < EGM_TEPS && Math.Abs(dy) < EGM_TEPS)
                {
                    return false;
                }

                this.df = Math.Sqrt(dx * dx + dy * dy);
                if (this.df < EGM_TEPS)
                {
                    return false;
                }

                this.cf = dx / this.df;
                this.sf = dy / this.df;

                return true;
            }
        }
    }
}
