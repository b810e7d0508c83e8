/*
 * Wraps a design file and gives its default model id, its file name, the ids of the models in its
 * index, and lookups of loaded models by id.
 */
using Bentley.DgnPlatformNET;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class DgnFileProxy : IDgnFileProxy
    {
        public DgnFile BackingDgnFile { get; }

        public IModelIdProxy DefaultModelId
        {
            get
            {
                return new ModelIdProxy(BackingDgnFile.DefaultModelId);
            }
        }

        public DgnFileProxy(DgnFile file)
        {
            BackingDgnFile = file;
        }

        public IDgnModelProxy FindLoadedModelById(int modelId)
        {
            var returnValue = BackingDgnFile.FindLoadedModelById(modelId);
            // A null result from the lookup comes back as null rather than as a proxy.
            if (returnValue == null)
            {
                return null;
            }
            return new DgnModelProxy(returnValue);
        }

        public IEnumerable<int> GetModelIds()
        {
            // A deferred projection of the model index to plain int ids, the same type that
            // FindLoadedModelById takes.
            return BackingDgnFile.GetModelIndexCollection().Select(modelIndex => modelIndex.Id);
        }

        public string GetFileName()
        {
            return BackingDgnFile.GetFileName();
        }
    }
}
