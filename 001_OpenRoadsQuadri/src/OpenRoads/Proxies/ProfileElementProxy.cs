/*
 * Base proxy for vertical-profile geometry, plus the factory that picks the most specific wrapper
 * for a profile element. Callers use ToProxy rather than constructors. The subclasses call the
 * protected constructor so that each keeps a typed backing reference alongside this one.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.CifNET.LinearGeometry;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ProfileElementProxy : LinearElementProxy, IProfileElementProxy
    {
        public ProfileElement BackingProfileElement { get; }

        /// <summary>
        /// Returns null for null input. Otherwise the type checks run in the order written and the
        /// first match wins.
        /// </summary>
        public static IProfileElementProxy ToProxy(ProfileElement profileElement)
        {
            if(profileElement == null)
            {
                return null;
            }

            if(profileElement is ProfileComplex complex)
            {
                return new ProfileComplexProxy(complex);
            }
            if(profileElement is ProfileCircularArc circularArc)
            {
                return new ProfileCircularArcProxy(circularArc);
            }
            if(profileElement is ProfileParabola parabola)
            {
                return new ProfileParabolaProxy(parabola);
            }
            if(profileElement is ProfileLine line)
            {
                return new ProfileLineProxy(line);
            }
            if(profileElement is ProfileLineString lineString)
            {
                return new ProfileLineStringProxy(lineString);
            }

            // Any profile element not matched above still gets a usable wrapper of the base type.
            return new ProfileElementProxy(profileElement);
        }

        /// <summary>
        /// Protected, so outside code reaches this type only through ToProxy.
        /// </summary>
        protected ProfileElementProxy(ProfileElement profile) : base(profile)
        {
            BackingProfileElement = profile;
        }

        public double GetSlopeAtX(double x)
        {
            return BackingProfileElement.GetSlopeAtX(x);
        }
    }
}
