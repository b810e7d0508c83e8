/*
 * Wraps a parabolic vertical curve and exposes its K value.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.CifNET.LinearGeometry;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ProfileParabolaProxy : ProfileElementProxy, IProfileParabolaProxy
    {
        public ProfileParabola BackingParabola { get; }

        public ProfileParabolaProxy(ProfileParabola parabola) : base(parabola)
        {
            BackingParabola = parabola;
        }

        /// <summary>
        /// Read from the wrapped parabola on every access.
        /// </summary>
        public double KValue => BackingParabola.KValue;
    }
}
