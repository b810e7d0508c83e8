/*
 * Wraps a horizontal spiral and exposes its type, radii, directions, tangents, chord, sweep and
 * deflection. Each value is read from the wrapped spiral on every access.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.CifNET.LinearGeometry;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class SpiralProxy : LinearElementProxy, ISpiralProxy
    {
        /// <summary>
        /// A public field rather than a get-only property, so it can be replaced after
        /// construction. All the getters below read whatever it holds at that moment.
        /// </summary>
        public Spiral BackingSpiral;
        public SpiralType SpiralType => BackingSpiral.SpiralType;

        public double StartRadius => BackingSpiral.StartRadius;

        public double EndRadius => BackingSpiral.EndRadius;

        public double DeltaR => BackingSpiral.DeltaR;

        public double Direction => BackingSpiral.Direction;

        public double StartDirection => BackingSpiral.StartDirection;

        public double LongTangent => BackingSpiral.LongTangent;

        public double ShortTangent => BackingSpiral.ShortTangent;

        public double LongChord => BackingSpiral.LongChord;

        public double SweepAngle => BackingSpiral.SweepAngle;

        public double Deflection => BackingSpiral.Deflection;

        /// <summary>
        /// The same spiral is passed to the base, so the generic linear-element members see the
        /// same object.
        /// </summary>
        public SpiralProxy(Spiral spiral) : base(spiral)
        {
            BackingSpiral = spiral;
        }
    }
}
