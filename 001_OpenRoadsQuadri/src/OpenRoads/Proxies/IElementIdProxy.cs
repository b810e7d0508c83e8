using System;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the ElementId structure.
    /// </summary>
    public interface IElementIdProxy : IEquatable<IElementIdProxy>
    {
        /// <summary>
        /// Gets the string representation of the id.
        /// </summary>
        string ToString();
    }
}
