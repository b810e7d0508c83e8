using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DgnModel class.
    /// </summary>
    public interface IDgnModelProxy : IDgnModelRefProxy
    {
        /// <summary>
        /// Gets the model name.
        /// </summary>
        string ModelName { get; }

        /// <summary>
        /// Gets a value indicating whether the model is 3d.
        /// </summary>
        bool Is3d { get; }

        /// <summary>
        /// Gets the model id.
        /// </summary>
        IModelIdProxy GetModelId();

        /// <summary>
        /// Gets the graphic elements of the model.
        /// </summary>
        IEnumerable<IElementProxy> GetGraphicElements();
    }
}
