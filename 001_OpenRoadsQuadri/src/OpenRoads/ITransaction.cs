using Bentley.CifNET.SDK.Edit;
using OpenRoadsQuadri.Persistence;

namespace OpenRoadsQuadri.OpenRoads
{ 
    /// <summary>
    /// Represents a wrapper for a OpenRoads.Transaction object with the added db session abstraction.
    /// </summary>
    internal interface ITransaction : System.IDisposable
    {
        /// <summary>
        /// Gets the ConsensusConnectionEdit object
        /// </summary>
        ConsensusConnectionEdit ActiveConnection { get; }
    }
}
