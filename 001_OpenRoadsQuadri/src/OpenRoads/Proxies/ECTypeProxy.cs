using Bentley.ECObjects.Schema;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Proxy component for <see cref="IECType"/> 
    /// </summary>
    internal class ECTypeProxy : IECTypeProxy
    {
        /// <summary>
        /// Gets the backed <see cref="IECType"/>
        /// </summary>
        public IECType BackingECProperty { get; }

        /// <summary>
        /// Gets the Display name of <see cref="IECType"/> 
        /// </summary>
        public string DisplayLabel => BackingECProperty.DisplayLabel;

        /// <summary>
        /// Stores the given schema type; the property named BackingECProperty actually holds an
        /// IECType.
        /// </summary>
        public ECTypeProxy(IECType backingECProperty)
        {
            BackingECProperty = backingECProperty;
        }
    }
}
