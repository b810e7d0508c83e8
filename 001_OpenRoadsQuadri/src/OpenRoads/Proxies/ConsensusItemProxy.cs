/*
 * Base proxy for civil SDK consensus items that gives access to the DGN model that holds the item.
 */
using Bentley.CifNET.SDK;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ConsensusItemProxy : IConsensusItemProxy
    {
        public ConsensusItem BackingConsensusItem { get; }

        public IDgnModelProxy DgnModel
        {
            get
            {
                // An item with no model gives null instead of a proxy around null.
                if (BackingConsensusItem.DgnModel == null)
                {
                    return null;
                }
                return new DgnModelProxy(BackingConsensusItem.DgnModel);
            }
        }

        /// <summary>
        /// Protected, so only subclasses supply the backing item.
        /// </summary>
        protected ConsensusItemProxy(ConsensusItem item)
        {
            BackingConsensusItem = item;
        }
    }
}
