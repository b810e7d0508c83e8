using System;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the model id.
    /// </summary>
    public interface IModelIdProxy : IEquatable<IModelIdProxy>
    {
        /// <summary>
        /// Gets the string representation of the id.
        /// </summary>
        string ToString();
    }
}
