/*
 * Wraps a vertical-profile line string and exposes its vertex count and vertices.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.CifNET.LinearGeometry;
using Bentley.GeometryNET;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ProfileLineStringProxy : ProfileElementProxy, IProfileLineStringProxy
    {
        public ProfileLineString BackingProfileLineString { get; }

        public ProfileLineStringProxy(ProfileLineString line) : base(line)
        {
            BackingProfileLineString = line;
        }

        public int VerticesCount => BackingProfileLineString.VerticesCount;

        /// <summary>
        /// Returns the wrapped element's array directly, without copying or wrapping the points.
        /// </summary>
        public DPoint3d[] GetVertices()
        {
            return BackingProfileLineString.GetVertices();
        }
    }
}
