using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the ECClass class from ECObjects.
    /// </summary>
    internal interface IECClassProxy
    {
        /// <summary>
        /// Gets the properties of the class.
        /// </summary>
        IEnumerable<IECPropertyProxy> Properties(bool includeBaseClassProperties);

        /// <summary>
        /// Gets the display label.
        /// </summary>
        string DisplayLabel { get; }
    }
}
