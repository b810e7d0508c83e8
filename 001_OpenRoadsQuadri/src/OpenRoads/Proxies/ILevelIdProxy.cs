using System;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the level id.
    /// </summary>
    public interface ILevelIdProxy : IEquatable<ILevelIdProxy>
    {
        /// <summary>
        /// Gets the string representation of the id.
        /// </summary>
        string ToString();
    }
}
