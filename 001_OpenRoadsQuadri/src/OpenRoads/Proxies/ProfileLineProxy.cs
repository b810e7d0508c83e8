/*
 * Wraps a straight vertical-profile segment; it adds no members beyond the base profile proxy.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.CifNET.LinearGeometry;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ProfileLineProxy : ProfileElementProxy, IProfileLineProxy
    {
        public ProfileLine BackingProfileLine { get; }

        public ProfileLineProxy(ProfileLine line) : base(line)
        {
            BackingProfileLine = line;
        }
    }
}
