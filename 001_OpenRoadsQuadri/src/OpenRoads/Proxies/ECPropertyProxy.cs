using Bentley.ECObjects.Schema;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Proxy component for ECProperty
    /// </summary>
    internal class ECPropertyProxy : IECPropertyProxy
    {
        /// <summary>
        /// Gets the backed ECProperty
        /// </summary>
        public IECProperty BackingECProperty { get; }

        /// <summary>
        /// Gets the name of <see cref="IECProperty"/> 
        /// </summary>
        public string Name => BackingECProperty.Name;

        /// <summary>
        /// Gets the Display name of <see cref="IECProperty"/> 
        /// </summary>
        public string DisplayLabel => BackingECProperty.DisplayLabel;

        /// <summary>
        /// Keeps the given property as is; Name and DisplayLabel are read from it on every access,
        /// not stored.
        /// </summary>
        public ECPropertyProxy(IECProperty backingECProperty)
        {
            BackingECProperty = backingECProperty;
        }
    }
}
