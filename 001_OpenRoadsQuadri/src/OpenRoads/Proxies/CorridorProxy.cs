/*
 * Wraps a corridor and exposes its alignment and corridor surfaces as proxies on top of
 * NamedModelEntityProxy.
 */
using Bentley.CifNET.GeometryModel.SDK;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class CorridorProxy : NamedModelEntityProxy, ICorridorProxy
    {
        public Corridor BackingCorridor { get; }

        public IAlignmentProxy CorridorAlignment
        {
            get
            {
                // A corridor with no alignment gives null; otherwise every read builds a new
                // BentleyAlignmentProxy.
                if (BackingCorridor.CorridorAlignment == null)
                {
                    return null;
                }
                return new BentleyAlignmentProxy(BackingCorridor.CorridorAlignment);
            }
        }

        /// <summary>
        /// The Select is deferred, so each enumeration wraps the backing surfaces in new
        /// CorridorSurfaceProxy objects.
        /// </summary>
        public IEnumerable<ICorridorSurfaceProxy> CorridorSurfaces { get { return BackingCorridor.CorridorSurfaces.Select(surface => new CorridorSurfaceProxy(surface)); } }

        public CorridorProxy(Corridor corridor) : base(corridor)
        {
            BackingCorridor = corridor;
        }
    }
}
