using System;
using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a collection of text part ids.
    /// </summary>
    public interface ITextPartIdCollectionProxy : IDisposable
    {
        /// <summary>
        /// Gets the text part ids.
        /// </summary>
        IEnumerable<ITextPartIdProxy> TextPartIds { get; }
    }
}
