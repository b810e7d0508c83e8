/*
 * Adapts the static DGN selection-set manager to an instance interface. Elements and model
 * references go in and come out as proxies. It unwraps them to the backing objects before each
 * call and wraps results on the way back.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class SelectionSetManagerProxy : ISelectionSetManagerProxy
    {
        /// <summary>
        /// Expects the concrete ElementProxy and DgnModelRefProxy types; the "as" casts yield null
        /// for any other implementation. Returns true only on a Success status.
        /// </summary>
        public bool AddElement(IElementProxy element, IDgnModelRefProxy modelRef)
        {
            ElementProxy elementProxy = element as ElementProxy;
            DgnModelRefProxy modelRefProxy = modelRef as DgnModelRefProxy;
            return SelectionSetManager.AddElement(elementProxy.BackingElement, modelRefProxy.BackingDgnModelRef) == BentleyStatus.Success;
        }

        /// <summary>
        /// The ref outputs are set only when the lookup succeeds; on failure they keep their
        /// incoming values and the method returns false.
        /// </summary>
        public bool GetElement(uint id, ref IElementProxy element, ref IDgnModelRefProxy modelRef)
        {
            Element raw = null;
            DgnModelRef backingModelRef = null;
            // The id is passed straight to the manager, which treats it as the position in the
            // current selection set.
            if(SelectionSetManager.GetElement(id, ref raw, ref backingModelRef) == StatusInt.Success)
            {
                element = ElementProxy.ToProxy(raw);
                modelRef = DgnModelRefProxy.ToProxy(backingModelRef);
                return true;
            }
            return false;
        }

        public uint NumSelected()
        {
            return SelectionSetManager.NumSelected();
        }

        public void EmptyAll()
        {
            SelectionSetManager.EmptyAll();
        }
    }
}
