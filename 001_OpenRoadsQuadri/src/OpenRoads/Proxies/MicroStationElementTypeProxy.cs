/*
 * Wraps an element type value so callers can carry it outside the SDK.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.DgnPlatformNET;

    [ExcludeFromCodeCoverage]
    public class MicroStationElementTypeProxy : IMicroStationElementTypeProxy
    {
        public MSElementType BackingElementType { get; }

        public MicroStationElementTypeProxy(MSElementType backingElementType)
        {
            this.BackingElementType = backingElementType;
        }

        /// <summary>
        /// ToString is the only behaviour and forwards to the backing value's own text.
        /// </summary>
        public override string ToString() => this.BackingElementType.ToString();
    }
}
