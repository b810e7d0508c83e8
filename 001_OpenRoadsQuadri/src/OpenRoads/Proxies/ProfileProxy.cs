/*
 * Wraps a profile entity and exposes its geometry as the matching typed profile-element proxy.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.CifNET.GeometryModel.SDK;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ProfileProxy : FeaturizedModelEntityProxy, IProfileProxy
    {
        public Profile BackingProfile { get; }

        /// <summary>
        /// Builds a new wrapper on each read. It is null when the profile has no geometry, because
        /// ToProxy passes null through.
        /// </summary>
        public IProfileElementProxy ProfileGeometry => ProfileElementProxy.ToProxy(BackingProfile.ProfileGeometry);

        public ProfileProxy(Profile profile) : base(profile)
        {
            BackingProfile = profile;
        }
    }
}
