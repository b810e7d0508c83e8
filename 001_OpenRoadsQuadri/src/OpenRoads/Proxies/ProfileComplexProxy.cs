/*
 * Wraps a composite profile and unwraps its parts into typed proxies.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Bentley.CifNET.LinearGeometry;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ProfileComplexProxy : ProfileElementProxy, IProfileComplexProxy
    {
        public ProfileComplex BackingProfileComplex { get; }

        public ProfileComplexProxy(ProfileComplex complex) : base(complex)
        {
            BackingProfileComplex = complex;
        }

        public IProfileElementProxy[] GetSubProfileElements()
        {
            // Each part goes through ProfileElementProxy.ToProxy, so nested arcs, parabolas, lines
            // and further complexes get their own proxy types.
            return BackingProfileComplex.GetSubProfileElements().Select(ProfileElementProxy.ToProxy).ToArray();
        }
    }
}
