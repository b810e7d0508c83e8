using System;
using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DgnECInstanceCollection class.
    /// </summary>
    internal interface IDgnECInstanceCollectionProxy : IDisposable
    {
        /// <summary>
        /// Gets the instances of the collection.
        /// </summary>
        IEnumerable<IDgnECInstanceProxy> Instances { get; }
    }
}
