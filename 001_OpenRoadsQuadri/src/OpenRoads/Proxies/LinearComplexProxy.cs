/*
 * Wraps a complex linear element and exposes its parts as typed proxies.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Bentley.CifNET.LinearGeometry;

    [ExcludeFromCodeCoverage]
    public class LinearComplexProxy : LinearElementProxy, ILinearComplexProxy
    {
        public LinearComplex BackingLinearComplex { get; }

        public LinearComplexProxy(LinearComplex complex) : base(complex)
        {
            this.BackingLinearComplex = complex;
        }

        /// <summary>
        /// Each part goes through LinearElementProxy.ToProxy, so a Line part becomes a LineProxy
        /// and a CircularArc part a CircularArcProxy. The nested variant is a separate SDK call,
        /// and both methods build a new array on each call.
        /// </summary>
        public ILinearElementProxy[] GetSubLinearElements() => this.BackingLinearComplex.GetSubLinearElements().Select(LinearElementProxy.ToProxy).ToArray();
        public ILinearElementProxy[] GetNestedSubLinearElements() => this.BackingLinearComplex.GetNestedSubLinearElements().Select(LinearElementProxy.ToProxy).ToArray();
    }
}
