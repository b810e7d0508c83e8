/*
 * Wraps a DGN model, adding its name, 3D flag, model id and graphic elements on top of the file,
 * model info and level cache access that DgnModelRefProxy provides.
 */
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class DgnModelProxy : DgnModelRefProxy, IDgnModelProxy
    {
        public DgnModel BackingDgnModel { get; }

        public string ModelName
        {
            get
            {
                return BackingDgnModel.ModelName;
            }
        }
        public bool Is3d
        {
            get
            {
                return BackingDgnModel.Is3d;
            }
        }

        public DgnModelProxy(DgnModel model) : base(model)
        {
            BackingDgnModel = model;
        }

        public IModelIdProxy GetModelId()
        {
            return new ModelIdProxy(BackingDgnModel.GetModelId());
        }

        public IEnumerable<IElementProxy> GetGraphicElements()
        {
            // Each element goes through ElementProxy.ToProxy. The Select is deferred, so each
            // enumeration reads the model again and builds new proxies.
            return BackingDgnModel.GetGraphicElements().Select(ElementProxy.ToProxy);
        }
    }
}
