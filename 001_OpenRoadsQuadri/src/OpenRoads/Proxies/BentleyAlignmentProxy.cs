/*
 * Adapts a road alignment from the civil geometry SDK to IAlignmentProxy, so callers reach its
 * linear geometry, stationing, profiles and 3D linear entity only through proxy interfaces. Each
 * getter reads the backing alignment on every access and builds a fresh proxy, so two reads never
 * give the same proxy object. A member that is null on the alignment comes back as null rather
 * than as a proxy wrapped around null.
 */
using Bentley.CifNET.GeometryModel.SDK;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Alignment = Bentley.CifNET.GeometryModel.SDK.Alignment;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class BentleyAlignmentProxy : FeaturizedModelEntityProxy, IAlignmentProxy
    {
        public Bentley.CifNET.GeometryModel.SDK.Alignment BackingAlignment { get; }

        public ILinearElementProxy LinearGeometry
        {
            get
            {
                if (BackingAlignment.LinearGeometry == null)
                {
                    return null;
                }
                // Uses the LinearElementProxy.ToProxy factory here, unlike the other getters,
                // which construct their proxy type directly.
                return LinearElementProxy.ToProxy(BackingAlignment.LinearGeometry);
            }
        }
        public IStationingProxy Stationing
        {
            get
            {
                if (BackingAlignment.Stationing == null)
                {
                    return null;
                }
                return new StationingProxy(BackingAlignment.Stationing);
            }
        }
        public IProfileProxy ActiveProfile
        {
            get
            {
                if (BackingAlignment.ActiveProfile == null)
                {
                    return null;
                }
                return new ProfileProxy(BackingAlignment.ActiveProfile);
            }
        }
        public ILinearEntity3dProxy ActiveLinearEntity3d
        {
            get
            {
                if (BackingAlignment.ActiveLinearEntity3d == null)
                {
                    return null;
                }
                return new LinearEntity3dProxy(BackingAlignment.ActiveLinearEntity3d);
            }
        }
        /// <summary>
        /// The Select is deferred, so each enumeration wraps the alignment's profiles in new
        /// ProfileProxy objects.
        /// </summary>
        public IEnumerable<IProfileProxy> Profiles { get { return BackingAlignment.Profiles.Select(profile => new ProfileProxy(profile)); } }

        public BentleyAlignmentProxy(Alignment alignment) : base(alignment)
        {
            BackingAlignment = alignment;
        }
    }
}
