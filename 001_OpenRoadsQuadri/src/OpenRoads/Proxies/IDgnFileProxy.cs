using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DgnFile class.
    /// </summary>
    public interface IDgnFileProxy
    {
        /// <summary>
        /// Gets the default model id.
        /// </summary>
        IModelIdProxy DefaultModelId { get; }

        /// <summary>
        /// Finds a loaded model by its id.
        /// </summary>
        IDgnModelProxy FindLoadedModelById(int modelId);

        /// <summary>
        /// Gets the ids of the models in the file.
        /// </summary>
        IEnumerable<int> GetModelIds();

        /// <summary>
        /// Gets the file name.
        /// </summary>
        string GetFileName();
    }
}
